// Window functions that the library's C# calls (Services/AppStatusService.cs, Components/CascadingState.cs,
// Pages/Scan.razor.cs) and the calls back into CascadingState and Scan.
(function () {
    let state = null;
    let invitationPopup = null;
    let pingTimer = null;
    let releaseTimer = null;

    const call = (target, method, ...args) => target?.invokeMethodAsync(method, ...args).catch(e => console.warn(method, e));

    window.cascadingStateInstanceReference = reference => { state = reference; };
    window.invitationPopupInstanceReference = reference => { invitationPopup = reference; };

    window.addEventListener('error', e => call(state, 'LogFromJs', String(e.message), 'window.error'));
    window.addEventListener('unhandledrejection', e => call(state, 'LogFromJs', String(e.reason?.stack ?? e.reason), 'window.unhandledrejection'));

    // Online status: the browser's events and the backend's Ping endpoint (the path DataService.Ping calls).
    async function ping() {
        try {
            const configuration = JSON.parse(localStorage.getItem('ClientConfiguration'));
            const culture = (document.documentElement.lang || 'en').substring(0, 2);
            const response = await fetch(`${configuration.backendBaseAddress}/${culture}/PubApi/Data/Ping`,
                { cache: 'no-store', signal: AbortSignal.timeout(3000) });
            return response.ok;
        } catch {
            return false;
        }
    }

    async function reportOnline() {
        call(state, 'UpdateIsOnline', await ping());
    }

    window.addEventListener('online', reportOnline);
    window.addEventListener('offline', () => call(state, 'UpdateIsOnline', false));

    window.startStopOnlinePing = shouldStart => {
        clearInterval(pingTimer);
        pingTimer = null;
        if (shouldStart) {
            reportOnline();
            pingTimer = setInterval(reportOnline, 5000);
        }
    };

    // Release watch: release.json is the copy of the build's commit and version that the host serves.
    window.checkRelease = async () => {
        try {
            const response = await fetch('release.json', { cache: 'no-store' });
            if (!response.ok) return;
            const release = await response.json();
            call(state, 'UpdateRelease', release.commit, release.version);
        } catch { }
    };

    window.startReleaseWatch = ms => {
        clearInterval(releaseTimer);
        releaseTimer = setInterval(window.checkRelease, ms);
        window.checkRelease();
    };

    const releaseReloadKey = commit => 'landeza-release-reload-' + commit;

    window.isReleaseReloadAttempted = commit => sessionStorage.getItem(releaseReloadKey(commit)) !== null;

    window.navigateToRelease = (commit, url) => {
        sessionStorage.setItem(releaseReloadKey(commit), '1');
        location.assign(url);
    };

    window.reloadToRelease = async (commit, clearCaches) => {
        if (commit) sessionStorage.setItem(releaseReloadKey(commit), '1');
        if (clearCaches && window.caches) {
            for (const key of await caches.keys()) await caches.delete(key);
        }
        location.reload();
    };

    window.addHtmlClass = css => document.documentElement.classList.add(css);
    window.removeHtmlClass = css => document.documentElement.classList.remove(css);

    window.getLanguages = () => [...(navigator.languages ?? [navigator.language])];
    window.setLanguage = code => { document.documentElement.lang = code; };

    window.tryPersistData = async () => !!(navigator.storage?.persist && await navigator.storage.persist());

    // WeChat's in-app browser.
    window.isWeChatBrowser = () => /MicroMessenger/i.test(navigator.userAgent);

    // A share sheet the user closes is no failure.
    const share = data => navigator.share(data).catch(e => { if (e.name !== 'AbortError') throw e; });
    window.canShare = () => !!navigator.share;
    window.shareText = (title, text) => share({ title, text });
    window.shareTextUrl = (title, text, url) => share({ title, text, url });

    // Decodes the QR code in a picture (data URI) and hands the text, or "[E]..." on failure, to Scan.QrCodeDecodeResult.
    window.decodeBase64QrCode = dataUri => {
        const image = new Image();
        image.onload = async () => {
            let result;
            try {
                const scale = Math.min(1, 1280 / Math.max(image.naturalWidth, image.naturalHeight));
                const canvas = document.createElement('canvas');
                canvas.width = Math.round(image.naturalWidth * scale);
                canvas.height = Math.round(image.naturalHeight * scale);
                const context = canvas.getContext('2d');
                context.drawImage(image, 0, 0, canvas.width, canvas.height);
                const pixels = context.getImageData(0, 0, canvas.width, canvas.height).data;
                result = await DotNet.invokeMethodAsync('StubPackages', 'DecodeQrCode',
                    new Uint8Array(pixels.buffer), canvas.width, canvas.height) ?? '';
            } catch (e) {
                result = '[E]' + e.message;
            }
            call(invitationPopup, 'QrCodeDecodeResult', result);
        };
        image.onerror = () => call(invitationPopup, 'QrCodeDecodeResult', '[E]The picture could not be read.');
        image.src = dataUri;
    };
})();
