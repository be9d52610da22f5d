// Stand-in for package BlazorZXingJs, written from the library's callers: camera preview in a <video>,
// frames handed to .NET (DecodeFrame, ZXing.Net) as RGBA pixels.
const states = new WeakMap();

export async function start(video, reader, deviceId, torch) {
    stop(video);
    const state = { stopped: false };
    states.set(video, state);
    try {
        const stream = await navigator.mediaDevices.getUserMedia({
            video: deviceId ? { deviceId: { exact: deviceId } } : { facingMode: 'environment' }
        });
        state.stream = stream;
        if (state.stopped) { stream.getTracks().forEach(t => t.stop()); return null; }
        video.srcObject = stream;
        await video.play().catch(() => { });
        const track = stream.getVideoTracks()[0];
        if (torch) setTorch(track, true);
        const devices = (await navigator.mediaDevices.enumerateDevices())
            .filter(d => d.kind === 'videoinput')
            .map(d => ({ deviceId: d.deviceId, label: d.label }));
        state.timer = setInterval(() => grab(video, reader, state), 500);
        return { deviceId: track.getSettings().deviceId ?? deviceId, deviceList: devices };
    } catch (e) {
        return { domExceptionName: e.name ?? 'Error', domExceptionMessage: e.message ?? String(e) };
    }
}

async function grab(video, reader, state) {
    if (state.busy || state.stopped || video.readyState < 2 || !video.videoWidth) return;
    state.busy = true;
    try {
        const canvas = state.canvas ??= document.createElement('canvas');
        canvas.width = video.videoWidth;
        canvas.height = video.videoHeight;
        const context = canvas.getContext('2d', { willReadFrequently: true });
        context.drawImage(video, 0, 0);
        const pixels = context.getImageData(0, 0, canvas.width, canvas.height).data;
        await reader.invokeMethodAsync('DecodeFrame', new Uint8Array(pixels.buffer), canvas.width, canvas.height);
    } catch (e) {
        console.warn(e);
    } finally {
        state.busy = false;
    }
}

function setTorch(track, on) {
    track?.applyConstraints({ advanced: [{ torch: on }] }).catch(() => { });
}

export function torch(video, on) {
    setTorch(states.get(video)?.stream?.getVideoTracks()[0], on);
}

export function stop(video) {
    const state = video && states.get(video);
    if (!state) return;
    state.stopped = true;
    clearInterval(state.timer);
    state.stream?.getTracks().forEach(t => t.stop());
    if (video.srcObject) video.srcObject = null;
    states.delete(video);
}
