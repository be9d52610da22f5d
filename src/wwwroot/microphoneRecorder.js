// Microphone capture, 16 kHz WAV conversion and playback for TranscribeAndTransformForm.
// Uses MediaRecorder and the Web Audio API; the shapes returned match the C# DTOs (camelCase).

const DEVICE_KEY = 'microphoneRecorder.deviceId';
const TARGET_RATE = 16000;

let stream = null, recorder = null, stopped = null, chunks = [];
let startedAt = 0, accumulatedMs = 0;
let blob = null, url = null, decodedMs = 0;
let audio = null, listeners = null;

const elapsed = () => accumulatedMs + (recorder?.state === 'recording' ? performance.now() - startedAt : 0);

async function queryPermission() {
    try {
        return (await navigator.permissions.query({ name: 'microphone' })).state;
    } catch {
        return null;
    }
}

// Lists the microphones; before access is granted the browser hides ids and labels, so those
// entries are dropped. The saved device is returned only while it is still present.
async function list(permission) {
    const all = (await navigator.mediaDevices?.enumerateDevices()) ?? [];
    const mics = all.filter(d => d.kind === 'audioinput' && d.deviceId);
    const devices = mics.map((d, i) => ({ deviceId: d.deviceId, label: d.label || `Microphone ${i + 1}` }));
    const saved = localStorage.getItem(DEVICE_KEY);
    return {
        permission: permission ?? (mics.some(d => d.label) ? 'granted' : 'prompt'),
        selectedDeviceId: devices.some(d => d.deviceId === saved) ? saved : null,
        devices
    };
}

export async function probe() {
    return list(await queryPermission());
}

export async function requestAndList() {
    let s;
    try {
        s = await navigator.mediaDevices.getUserMedia({ audio: true });
    } catch (e) {
        if (e.name === 'NotAllowedError' || e.name === 'SecurityError') return list('denied');
        // Nothing was refused, there is just no microphone: an empty granted list.
        if (e.name === 'NotFoundError') return list('granted');
        throw e;
    }
    try {
        return await list('granted');
    } finally {
        s.getTracks().forEach(t => t.stop());
    }
}

export function saveDevice(id) {
    if (id) localStorage.setItem(DEVICE_KEY, id);
    else localStorage.removeItem(DEVICE_KEY);
}

export async function start(deviceId) {
    cancel();
    stream = await navigator.mediaDevices.getUserMedia({ audio: deviceId ? { deviceId: { exact: deviceId } } : true });
    const r = recorder = new MediaRecorder(stream);
    r.ondataavailable = e => { if (e.data.size) chunks.push(e.data); };
    stopped = new Promise(resolve => { r.onstop = resolve; });
    r.start();
    startedAt = performance.now();
}

export function getState() {
    return { recorderState: recorder?.state ?? 'inactive', elapsedMs: elapsed(), hasRecording: !!blob };
}

export function pause() {
    if (recorder?.state !== 'recording') return false;
    accumulatedMs = elapsed();
    recorder.pause();
    return true;
}

export function resume() {
    if (recorder?.state !== 'paused') return false;
    startedAt = performance.now();
    recorder.resume();
    return true;
}

function releaseStream() {
    stream?.getTracks().forEach(t => t.stop());
    stream = null;
}

function setBlob(b) {
    detach();
    if (url) URL.revokeObjectURL(url);
    blob = b;
    url = b ? URL.createObjectURL(b) : null;
    decodedMs = 0;
}

const result = recordMs => ({ mimeType: blob.type, originalBytes: blob.size, recordMs, playbackUrl: url });

export async function stop() {
    if (!recorder) return null;
    const r = recorder, recordMs = elapsed();
    if (r.state !== 'inactive') r.stop();
    await stopped;
    recorder = null;
    releaseStream();
    setBlob(new Blob(chunks, { type: r.mimeType || chunks[0]?.type || '' }));
    chunks = [];
    return result(recordMs);
}

export function cancel() {
    if (recorder) {
        recorder.ondataavailable = null;
        if (recorder.state !== 'inactive') recorder.stop();
        recorder = null;
    }
    releaseStream();
    setBlob(null);
    chunks = [];
    accumulatedMs = 0;
}

export function loadBlob(bytes, contentType) {
    cancel();
    setBlob(new Blob([bytes], { type: contentType || '' }));
    return result(0);
}

function encodeWav(samples, rate) {
    const view = new DataView(new ArrayBuffer(44 + samples.length * 2));
    const text = (at, s) => { for (let i = 0; i < s.length; i++) view.setUint8(at + i, s.charCodeAt(i)); };
    text(0, 'RIFF');
    view.setUint32(4, 36 + samples.length * 2, true);
    text(8, 'WAVE');
    text(12, 'fmt ');
    view.setUint32(16, 16, true);       // fmt chunk size
    view.setUint16(20, 1, true);        // PCM
    view.setUint16(22, 1, true);        // mono
    view.setUint32(24, rate, true);
    view.setUint32(28, rate * 2, true); // byte rate
    view.setUint16(32, 2, true);        // block align
    view.setUint16(34, 16, true);       // bits per sample
    text(36, 'data');
    view.setUint32(40, samples.length * 2, true);
    for (let i = 0; i < samples.length; i++) {
        const s = Math.max(-1, Math.min(1, samples[i]));
        view.setInt16(44 + i * 2, s < 0 ? s * 0x8000 : s * 0x7fff, true);
    }
    return new Uint8Array(view.buffer);
}

// Decodes the current recording, downmixes it to mono and resamples it to 16 kHz. Returns null
// when there is nothing to decode or the audio cannot be decoded.
export async function process() {
    if (!blob?.size) return null;
    const t0 = performance.now();
    const ctx = new AudioContext();
    let decoded;
    try {
        decoded = await ctx.decodeAudioData(await blob.arrayBuffer());
    } catch {
        return null;
    } finally {
        ctx.close();
    }
    const decodeMs = performance.now() - t0, t1 = performance.now();
    const length = Math.ceil(decoded.duration * TARGET_RATE);
    if (!length) return null;
    const offline = new OfflineAudioContext(1, length, TARGET_RATE);
    const source = offline.createBufferSource();
    source.buffer = decoded;
    source.connect(offline.destination);
    source.start();
    const mono = (await offline.startRendering()).getChannelData(0);
    const wav = encodeWav(mono, TARGET_RATE);
    decodedMs = decoded.duration * 1000;
    return {
        wavBytes: wav.length,
        samples: mono.length,
        originalSampleRate: decoded.sampleRate,
        originalChannels: decoded.numberOfChannels,
        durationMs: decodedMs,
        decodeMs,
        encodeMs: performance.now() - t1,
        wav
    };
}

function detach() {
    listeners?.abort();
    listeners = null;
    audio?.pause();
    audio = null;
}

const waitFor = (el, event, ms) => new Promise(resolve => {
    el.addEventListener(event, resolve, { once: true });
    el.addEventListener('error', resolve, { once: true });
    setTimeout(resolve, ms);
});

export async function attachPlayback(dotnetRef) {
    detach();
    if (!url) return { durationMs: 0 };
    const a = audio = new Audio(url);
    a.preload = 'auto';
    await waitFor(a, 'loadedmetadata', 3000);
    if (a.duration === Infinity) {
        // A MediaRecorder WebM has no duration in its header: seeking past the end makes the
        // browser read it, so the slider can seek.
        a.currentTime = 1e101;
        await waitFor(a, 'durationchange', 3000);
        a.currentTime = 0;
    }
    if (audio !== a) return { durationMs: 0 };
    listeners = new AbortController();
    const opts = { signal: listeners.signal };
    const tick = () => dotnetRef.invokeMethodAsync('OnPlaybackTick', a.currentTime * 1000, a.paused).catch(() => { });
    for (const e of ['timeupdate', 'play', 'pause', 'seeked']) a.addEventListener(e, tick, opts);
    a.addEventListener('ended', () => dotnetRef.invokeMethodAsync('OnPlaybackEnded').catch(() => { }), opts);
    return { durationMs: getDurationMs() };
}

export function getDurationMs() {
    const d = audio?.duration;
    return Number.isFinite(d) && d > 0 ? d * 1000 : decodedMs;
}

export async function play() {
    try {
        await audio?.play();
    } catch { }
}

export function pausePlayback() {
    audio?.pause();
}

export function seek(ms) {
    if (audio) audio.currentTime = ms / 1000;
}

export function download() {
    if (!url) return;
    const sub = (blob.type.split('/')[1] ?? '').split(';')[0];
    const ext = { mpeg: 'mp3', mp4: 'm4a', 'x-m4a': 'm4a', 'x-wav': 'wav', wave: 'wav' }[sub] ?? (sub || 'audio');
    const a = document.createElement('a');
    a.href = url;
    a.download = `recording.${ext}`;
    a.click();
}
