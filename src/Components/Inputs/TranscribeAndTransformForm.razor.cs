/*
 * Records microphone audio or imports an audio file, turns it into WAV bytes through a JavaScript
 * module, sends those bytes to the transcription service and then plays the result back, with
 * optional extraction of structured data from the text. The component moves through the FormState
 * values Idle, Recording, Processing and Playback. Both capture paths, StopAndProcess and
 * OnAudioUpload, end in TranscribeCurrentBlob, which attaches playback so the module can call
 * OnPlaybackTick and OnPlaybackEnded. RunExtraction works separately on the transcribed text and
 * raises OnTranscribed and then OnExtracted. Two timers drive re-renders, one for recording time
 * and one for the extraction countdown, and Reset and DisposeAsync stop both timers and cancel the
 * module.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using MudBlazor;
using Landeza.Client.SharedComponents.Models.Enums;
using Landeza.Client.SharedComponents.Services;
using Landeza.Shared;

namespace Landeza.Client.SharedComponents.Components.Inputs
{
    /// <summary>
    /// Code-behind for <see cref="TranscribeAndTransformForm"/>: captures or imports audio,
    /// transcribes it and optionally extracts structured form data from the text.
    /// </summary>
    public partial class TranscribeAndTransformForm : LocalizableComponentBase
    {
        /// <summary>
        /// EnsureModule imports this module lazily, and every JS call in the component goes to one
        /// of its exports.
        /// </summary>
        private const string ModulePath = "./_content/Landeza.Client.SharedComponents/microphoneRecorder.js";
        /// <summary>
        /// 20 × 1024 × 1024 = 20,971,520 bytes is passed to OpenReadStream, which throws for a
        /// larger file. The catch in OnAudioUpload turns that into the generic error and returns to
        /// Idle.
        /// </summary>
        private const long MaxImportBytes = 20L * 1024 * 1024;

        /// <summary>
        /// Stays null until EnsureModule runs. Paths that can run before any import check for null.
        /// TogglePause and TranscribeCurrentBlob use it with ! because they run only after a path
        /// that has already called EnsureModule.
        /// </summary>
        private IJSObjectReference? _module;
        /// <summary>
        /// Handed to attachPlayback so JS can call the JSInvokable methods on this instance, and
        /// disposed in DisposeAsync.
        /// </summary>
        private DotNetObjectReference<TranscribeAndTransformForm>? _selfRef;
        private Timer? _ticker;
        private Timer? _extractTicker;

        /// <summary>
        /// Selects which view is shown. It becomes Recording only after start succeeds, Processing
        /// while audio is decoded and sent, and Playback after a successful transcription; every
        /// failure returns it to Idle.
        /// </summary>
        private FormState _state = FormState.Idle;
        private InputMode _inputMode = InputMode.Voice;
        private string? _error;
        private bool _paused;
        private MicrophonePermissionEnum _micPermission = MicrophonePermissionEnum.Unknown;
        private string? _selectedDeviceId;
        private List<AudioDevice> _devices = [];
        /// <summary>
        /// Written only by the recording ticker from the module's getState result.
        /// </summary>
        private double _elapsedMs;
        /// <summary>
        /// _stop and _proc hold the capture and decode results of the current run, and each new
        /// capture clears them so a failed run does not show the previous run's numbers.
        /// </summary>
        private StopResult? _stop;
        private ProcessResult? _proc;
        /// <summary>
        /// Measured around the Transcribe call alone, so it covers the service round trip and not
        /// the decoding.
        /// </summary>
        private double _uploadMs;
        private string? _detectedLanguage;
        private double _playbackPosMs;
        private double _playbackDurationMs;
        private bool _isPlaying;
        /// <summary>
        /// StartRecording and OnAudioUpload do not clear this, so earlier text stays until a
        /// transcription returns a TranscriptionResult or Reset runs.
        /// </summary>
        private string? _transcribedText;
        private string? _extractedJson;
        private ExtractionResult? _extraction;
        private double _extractMs;
        private bool _isExtracting;
        /// <summary>
        /// Serves both the live countdown in ExtractButtonLabel and the final _extractMs.
        /// </summary>
        private DateTimeOffset _extractStartedAt;
        /// <summary>
        /// Set before the first await so that a render during the probe does not start a second
        /// probe.
        /// </summary>
        private bool _probed;
        private MudFileUpload<IBrowserFile>? audioUpload;

        [Inject] private IJSRuntime JS { get; set; } = null!;
        [Inject] private ITranscriptionService TranscriptionService { get; set; } = null!;
        [Inject] private ILlmExtractionService Extraction { get; set; } = null!;
        [Inject] private ILoggingService Logger { get; set; } = null!;

        [Parameter] public EventCallback<string> OnTranscribed { get; set; }
        [Parameter] public EventCallback<string> OnExtracted { get; set; }
        [Parameter] public string? TargetForm { get; set; }
        /// <summary>
        /// Passed unchanged to the transcription service with each request.
        /// </summary>
        [Parameter] public string Language { get; set; } = "auto";
        [Parameter] public bool Disabled { get; set; }
        [Parameter] public string? Class { get; set; }

        private bool IsTranscriptionEnabled => CascadingState.IsTranscriptionShown;
        private bool IsExtractionEnabled => CascadingState.IsExtractionShown;
        private bool IsEnabled => CascadingState.IsFormAssistShown;
        /// <summary>
        /// The voice/text toggle appears only when both features are on; otherwise OnParametersSet
        /// forces the single available mode.
        /// </summary>
        private bool HasModeToggle => IsTranscriptionEnabled && IsExtractionEnabled;

        private InputMode DefaultInputMode => IsTranscriptionEnabled ? InputMode.Voice : InputMode.Text;

        /// <summary>
        /// TargetForm doubles as the localization key, and a blank value falls back to the generic
        /// "form" key.
        /// </summary>
        private string FormName => string.IsNullOrWhiteSpace(TargetForm) ? Localizer["form"] : Localizer[TargetForm];

        /// <summary>
        /// The localized template's {0} is filled with the form name wrapped in &lt;q&gt; tags, and
        /// the result is cast to MarkupString so those tags render as HTML rather than as text.
        /// </summary>
        private MarkupString HeaderText
        {
            get
            {
                if (!IsExtractionEnabled)
                {
                    return (MarkupString)Localizer["Transcription"].ToString()!;
                }

                return (MarkupString)Localizer["Fill {0} form with",
                    $"<q>{FormName}</q>"].ToString()!;
            }
        }

        /// <summary>
        /// Seconds are truncated, so 3.8 s shows as 3. The extraction ticker re-renders every 500
        /// ms so the number advances.
        /// </summary>
        private string ExtractButtonLabel => _isExtracting
            ? Localizer["Interpreting… {0}s", (int)(DateTimeOffset.UtcNow - _extractStartedAt).TotalSeconds].Value
            : Localizer["Update form"].Value;

        /// <summary>
        /// Estimates lines at 68 characters each and clamps the result to 2..4. Null text gives 0 →
        /// 2 lines, 150 characters give 2.2 → 3 lines, and 400 characters give 5.9 → 6 → 4 lines.
        /// </summary>
        private int TranscriptionLines => Math.Clamp((int)Math.Ceiling((_transcribedText?.Length ?? 0) / 68d), 2, 4);

        /// <summary>
        /// GetCultureInfo throws for names it does not know, so the catch falls back to the raw
        /// language code. A known culture's display name gets its first letter upper-cased.
        /// </summary>
        private string DetectedLanguageName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_detectedLanguage))
                {
                    return "?";
                }

                try
                {
                    string display = System.Globalization.CultureInfo.GetCultureInfo(_detectedLanguage).DisplayName;
                    return !string.IsNullOrWhiteSpace(display) ? char.ToUpper(display[0]) + display[1..] : _detectedLanguage;
                }
                catch
                {
                    return _detectedLanguage!;
                }
            }
        }

        /// <summary>
        /// Idempotent: the ??= operators import the module and create the self-reference only on
        /// the first call.
        /// </summary>
        private async Task EnsureModule()
        {
            _module ??= await JS.InvokeAsync<IJSObjectReference>("import", ModulePath);
            _selfRef ??= DotNetObjectReference.Create(this);
        }

        /// <summary>
        /// The inherited IsLoading flag is cleared right after base initialization because nothing
        /// is loaded here before rendering.
        /// </summary>
        protected override void OnInitialized()
        {
            base.OnInitialized();
            IsLoading = false;
        }

        /// <summary>
        /// With the toggle available, the user's chosen mode survives parameter updates; otherwise
        /// the mode is reset to the only one enabled.
        /// </summary>
        protected override void OnParametersSet()
        {
            if (HasModeToggle)
            {
                return;
            }

            _inputMode = DefaultInputMode;
        }

        /// <summary>
        /// Probes the microphone once, after the first render, when transcription is enabled.
        /// <c>probe</c> does not prompt; it only queries the permission and the device list.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // Not tied to firstRender: if transcription is off at first render, this check repeats
            // on later renders until it turns on, and then it probes once.
            if (_probed || !IsTranscriptionEnabled) return;
            _probed = true;

            try
            {
                await ProbeDevices();
                // An await in OnAfterRenderAsync does not re-render by itself, so the probed
                // permission and devices need an explicit render.
                StateHasChanged();
            }
            catch (Exception ex)
            {
                await Logger.ProcessError(ex, $"{nameof(TranscribeAndTransformForm)}.{nameof(OnAfterRenderAsync)}");
            }
        }

        /// <summary>
        /// Device choice prefers the id the module reports as selected, then the first listed
        /// device, then null. A null id is passed to start as it is.
        /// </summary>
        private async Task ProbeDevices()
        {
            await EnsureModule();
            ProbeResult? probe = await _module!.InvokeAsync<ProbeResult>("probe");
            _micPermission = ParsePermission(probe?.Permission);
            _devices = probe?.Devices ?? [];
            _selectedDeviceId = probe?.SelectedDeviceId ?? _devices.FirstOrDefault()?.DeviceId;
        }

        /// <summary>
        /// Re-checks permission and the device list (<c>probe</c>) without prompting, unlike
        /// <see cref="DetectMicrophones"/>, which calls <c>requestAndList</c>.
        /// </summary>
        private async Task Recheck()
        {
            // Unlike DetectMicrophones, a failure here is only logged and no error is shown.
            try
            {
                _error = null;
                await ProbeDevices();
            }
            catch (Exception ex)
            {
                await Logger.ProcessError(ex, $"{nameof(TranscribeAndTransformForm)}.{nameof(Recheck)}");
            }
        }

        private async Task DetectMicrophones()
        {
            try
            {
                _error = null;
                await EnsureModule();
                ProbeResult? probe = await _module!.InvokeAsync<ProbeResult>("requestAndList");
                // The fallback is Denied here rather than Unknown, so an unreadable permission
                // after an explicit request counts as denied.
                _micPermission = ParsePermission(probe?.Permission, MicrophonePermissionEnum.Denied);
                _devices = probe?.Devices ?? [];
                _selectedDeviceId = probe?.SelectedDeviceId ?? _devices.FirstOrDefault()?.DeviceId;
            }
            catch (Exception ex)
            {
                _error = Localizer["Something went wrong. The details are in the logs under Settings."];
                await Logger.ProcessError(ex, $"{nameof(TranscribeAndTransformForm)}.{nameof(DetectMicrophones)}");
            }
        }

        /// <summary>
        /// Persists the chosen device through saveDevice; failures are only logged, so the
        /// selection still applies to this session.
        /// </summary>
        private async Task SaveSelectedDevice()
        {
            try
            {
                await EnsureModule();
                await _module!.InvokeVoidAsync("saveDevice", _selectedDeviceId);
            }
            catch (Exception ex)
            {
                await Logger.ProcessError(ex, $"{nameof(TranscribeAndTransformForm)}.{nameof(SaveSelectedDevice)}");
            }
        }

        /// <summary>
        /// Per-run results are cleared before start, and Recording is set only after start returns,
        /// so a failing start leaves a clean Idle state.
        /// </summary>
        private async Task StartRecording()
        {
            try
            {
                _error = null;
                _stop = null;
                _proc = null;
                _detectedLanguage = null;
                _uploadMs = 0;
                _elapsedMs = 0;
                _paused = false;

                await EnsureModule();
                await _module!.InvokeVoidAsync("start", _selectedDeviceId);

                _state = FormState.Recording;
                StartTicker();
            }
            catch (Exception ex)
            {
                _error = Localizer["Something went wrong. The details are in the logs under Settings."];
                await Logger.ProcessError(ex, $"{nameof(TranscribeAndTransformForm)}.{nameof(StartRecording)}");
                _state = FormState.Idle;
            }
        }

        /// <summary>
        /// Due time 0 means the first poll happens at once, and later polls follow every 250 ms.
        /// The callback runs off the renderer's context, so rendering goes through InvokeAsync, and
        /// the empty catch keeps a failed poll from escaping the async callback.
        /// </summary>
        private void StartTicker()
        {
            _ticker?.Dispose();
            _ticker = new Timer(async _ =>
            {
                try
                {
                    if (_module is null) return;
                    RecorderStatus? status = await _module.InvokeAsync<RecorderStatus>("getState");
                    _elapsedMs = status.ElapsedMs;
                    await InvokeAsync(StateHasChanged);
                }
                catch { }
            }, null, 0, 250);
        }

        private void StopTicker()
        {
            _ticker?.Dispose();
            _ticker = null;
        }

        /// <summary>
        /// The first tick comes after 500 ms and later ticks every 500 ms. It only re-renders so
        /// the countdown in ExtractButtonLabel stays current.
        /// </summary>
        private void StartExtractTicker()
        {
            _extractTicker?.Dispose();
            _extractTicker = new Timer(async _ =>
            {
                try
                {
                    await InvokeAsync(StateHasChanged);
                }
                catch { }
            }, null, 500, 500);
        }

        private void StopExtractTicker()
        {
            _extractTicker?.Dispose();
            _extractTicker = null;
        }

        /// <summary>
        /// Switches between voice and text input. Switching to text while recording cancels the
        /// recorder and returns to <c>Idle</c>; the transcribed text and extraction are kept.
        /// </summary>
        private async Task OnInputModeChanged(InputMode mode)
        {
            // Choosing the current mode again does nothing, so an active recording is not
            // cancelled.
            if (_inputMode == mode)
            {
                return;
            }

            // Only an active recording is cancelled; in Processing or Playback the state is kept
            // when the user switches to text.
            if (mode == InputMode.Text && _state == FormState.Recording)
            {
                StopTicker();

                try
                {
                    if (_module != null)
                    {
                        await _module.InvokeVoidAsync("cancel");
                    }
                }
                catch { }

                _state = FormState.Idle;
                _paused = false;
                _elapsedMs = 0;
            }

            _inputMode = mode;
            _error = null;
        }

        /// <summary>
        /// The Recording guard also ensures the module exists, since Recording is reached only
        /// after EnsureModule. The flag flips after the JS call returns.
        /// </summary>
        private async Task TogglePause()
        {
            if (_state != FormState.Recording) return;
            if (_paused)
            {
                await _module!.InvokeAsync<bool>("resume");
                _paused = false;
            }
            else
            {
                await _module!.InvokeAsync<bool>("pause");
                _paused = true;
            }
        }

        /// <summary>
        /// The ticker stops and Processing is rendered before stop is awaited, so elapsed time
        /// freezes and the user sees processing during the JS work. A capture of 0 bytes ends in
        /// Idle with "No audio captured."
        /// </summary>
        private async Task StopAndProcess()
        {
            if (_state != FormState.Recording) return;

            StopTicker();
            _state = FormState.Processing;
            StateHasChanged();

            try
            {
                _stop = await _module!.InvokeAsync<StopResult>("stop");
                if (_stop is null || _stop.OriginalBytes == 0)
                {
                    _error = Localizer["No audio captured."];
                    _state = FormState.Idle;
                    return;
                }

                await TranscribeCurrentBlob();
            }
            catch (Exception ex)
            {
                _error = Localizer["Something went wrong. The details are in the logs under Settings."];
                await Logger.ProcessError(ex, $"{nameof(TranscribeAndTransformForm)}.{nameof(StopAndProcess)}");
                _state = FormState.Idle;
            }
        }

        /// <summary>
        /// Clears the same per-run results as StartRecording, then reads the whole file, capped at
        /// MaxImportBytes, into memory and hands the bytes and content type to loadBlob.
        /// </summary>
        private async Task OnAudioUpload(IBrowserFile file)
        {
            if (file is null)
            {
                return;
            }

            StopTicker();
            _error = null;
            _stop = null;
            _proc = null;
            _detectedLanguage = null;
            _uploadMs = 0;
            _paused = false;

            try
            {
                await EnsureModule();
                await using Stream stream = file.OpenReadStream(MaxImportBytes);
                using MemoryStream ms = new();
                await stream.CopyToAsync(ms);
                byte[] bytes = ms.ToArray();
                // Only now: the Processing view removes the file input the stream reads from.
                _state = FormState.Processing;
                StateHasChanged();
                _stop = await _module!.InvokeAsync<StopResult>("loadBlob", bytes, file.ContentType);
                if (_stop is null || _stop.OriginalBytes == 0)
                {
                    _error = Localizer["No audio captured."];
                    _state = FormState.Idle;
                    return;
                }

                await TranscribeCurrentBlob();
            }
            catch (Exception ex)
            {
                _error = Localizer["Something went wrong. The details are in the logs under Settings."];
                await Logger.ProcessError(ex, $"{nameof(TranscribeAndTransformForm)}.{nameof(OnAudioUpload)}");
                _state = FormState.Idle;
            }
        }

        /// <summary>
        /// Shared by both <see cref="StopAndProcess"/> and <see cref="OnAudioUpload"/>: everything
        /// from the <c>process()</c> call onward is identical.
        /// </summary>
        private async Task TranscribeCurrentBlob()
        {
            // A null result or an empty WAV array means decoding failed, and the service is not
            // called.
            _proc = await _module!.InvokeAsync<ProcessResult>("process");
            if (_proc is null || _proc.Wav is null || _proc.Wav.Length == 0)
            {
                _error = Localizer["Audio decoding failed."];
                _state = FormState.Idle;
                return;
            }

            DateTimeOffset transcribeStartedAt = DateTimeOffset.UtcNow;
            WebResult result = await TranscriptionService.Transcribe(_proc.Wav, Language);
            _uploadMs = (DateTimeOffset.UtcNow - transcribeStartedAt).TotalMilliseconds;

            // If the service gives no message, the localized text falls back to the HTTP status
            // code.
            if (result.IsInvalid)
            {
                _error = string.IsNullOrWhiteSpace(result.ErrorMessage)
                    ? Localizer["Transcription failed (HTTP {0}).", result.StatusCode]
                    : result.ErrorMessage;
                await Logger.ProcessError($"Transcription failed: {_error}", nameof(TranscribeAndTransformForm));
                _state = FormState.Idle;
                return;
            }

            // When Data is not a TranscriptionResult, the state still moves to Playback and the
            // earlier text and language stay.
            if (result.Data is TranscriptionResult transcription)
            {
                _detectedLanguage = transcription.Language;
                _transcribedText = transcription.Text ?? string.Empty;
            }

            _playbackPosMs = 0;
            _isPlaying = false;
            // The decoded duration is only a first value: attachPlayback's duration replaces it
            // when positive, and OnPlaybackTick asks again if it is still 0.
            _playbackDurationMs = _proc.DurationMs;

            PlaybackInfo? info = await _module!.InvokeAsync<PlaybackInfo>("attachPlayback", _selfRef);
            if (info is not null && info.DurationMs > 0)
            {
                _playbackDurationMs = info.DurationMs;
            }

            _state = FormState.Playback;

            // Without extraction, the transcription is the final result and is raised here. With
            // extraction, OnTranscribed fires only after a successful RunExtraction.
            if (!IsExtractionEnabled)
            {
                await OnTranscribed.InvokeAsync(_transcribedText);
            }
        }

        private async Task DownloadRecording()
        {
            try
            {
                if (_module != null)
                {
                    await _module.InvokeVoidAsync("download");
                }
            }
            catch (Exception ex)
            {
                await Logger.ProcessError(ex, $"{nameof(TranscribeAndTransformForm)}.{nameof(DownloadRecording)}");
            }
        }

        /// <summary>
        /// The local flag flips at once, and OnPlaybackTick later overwrites it with the paused
        /// state that JS reports.
        /// </summary>
        private async Task TogglePlayback()
        {
            if (_isPlaying)
            {
                await _module!.InvokeVoidAsync("pausePlayback");
                _isPlaying = false;
            }
            else
            {
                await _module!.InvokeVoidAsync("play");
                _isPlaying = true;
            }
        }

        /// <summary>
        /// The position is stored before the JS call so the slider reflects the seek even when the
        /// module is missing.
        /// </summary>
        private async Task OnSeek(double ms)
        {
            _playbackPosMs = ms;
            if (_module is not null)
            {
                await _module.InvokeVoidAsync("seek", ms);
            }
        }

        /// <summary>
        /// Invoked from JS while the recording plays back.
        /// </summary>
        [JSInvokable]
        public async Task OnPlaybackTick(double posMs, bool paused)
        {
            _playbackPosMs = posMs;
            _isPlaying = !paused;

            // Readiness fallback: ask the element for its duration if it was not known yet.
            if (_playbackDurationMs <= 0 && _module is not null)
            {
                try
                {
                    _playbackDurationMs = await _module.InvokeAsync<double>("getDurationMs");
                }
                catch { }
            }

            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Pins the position to the duration so the progress display shows the recording as
        /// finished.
        /// </summary>
        [JSInvokable]
        public Task OnPlaybackEnded()
        {
            _isPlaying = false;
            _playbackPosMs = _playbackDurationMs;
            return InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// The guard blocks overlapping runs and blank text. The flag, start time and ticker are
        /// set and rendered before the service call so the button shows the countdown while it
        /// waits.
        /// </summary>
        private async Task RunExtraction()
        {
            if (_isExtracting || string.IsNullOrWhiteSpace(_transcribedText))
            {
                return;
            }

            _error = null;
            _isExtracting = true;
            _extractStartedAt = DateTimeOffset.UtcNow;
            StartExtractTicker();
            StateHasChanged();

            try
            {
                WebResult result = await Extraction.Extract(_transcribedText!, TargetForm);
                _extractMs = (DateTimeOffset.UtcNow - _extractStartedAt).TotalMilliseconds;

                if (result.IsInvalid)
                {
                    _error = string.IsNullOrWhiteSpace(result.ErrorMessage)
                        ? Localizer["Extraction failed (HTTP {0}).", result.StatusCode]
                        : result.ErrorMessage;
                    await Logger.ProcessError($"Extraction failed: {_error}", nameof(TranscribeAndTransformForm));
                    return;
                }

                if (result.Data is ExtractionResult extraction)
                {
                    _extraction = extraction;
                    _extractedJson = extraction.Json;
                    // The text is raised before the JSON, so a handler for OnExtracted can rely on
                    // the text already having been delivered.
                    await OnTranscribed.InvokeAsync(_transcribedText);
                    await OnExtracted.InvokeAsync(_extractedJson);
                }
            }
            catch (Exception ex)
            {
                _error = Localizer["Something went wrong. The details are in the logs under Settings."];
                await Logger.ProcessError(ex, $"{nameof(TranscribeAndTransformForm)}.{nameof(RunExtraction)}");
            }
            finally
            {
                // Runs on every path, including the early return for an invalid result, so the
                // ticker never outlives the run.
                StopExtractTicker();
                _isExtracting = false;
            }
        }

        /// <summary>
        /// Returns everything to its first-render state, including the text, while the probed
        /// permission, device list and _probed stay as they are.
        /// </summary>
        private async Task Reset()
        {
            StopTicker();
            StopExtractTicker();

            try
            {
                if (_module != null)
                {
                    await _module.InvokeVoidAsync("cancel");
                }
            }
            catch { }

            _state = FormState.Idle;
            _inputMode = DefaultInputMode;
            _error = null;
            _stop = null;
            _proc = null;
            _paused = false;
            _elapsedMs = 0;
            _uploadMs = 0;
            _detectedLanguage = null;
            _playbackPosMs = 0;
            _playbackDurationMs = 0;
            _isPlaying = false;
            _transcribedText = null;
            _extractedJson = null;
            _extraction = null;
            _extractMs = 0;
            _isExtracting = false;
        }

        /// <summary>
        /// Shows "System default" when no device is selected or the selected id is not in the list.
        /// </summary>
        private string SelectedDeviceLabel =>
            _devices.FirstOrDefault(d => d.DeviceId == _selectedDeviceId)?.Label ?? Localizer["System default"];

        /// <summary>
        /// Enum.TryParse fails for null or an unknown name and is case-insensitive, so "denied"
        /// parses to Denied and null gives the fallback.
        /// </summary>
        private static MicrophonePermissionEnum ParsePermission(
            string? value,
            MicrophonePermissionEnum fallback = MicrophonePermissionEnum.Unknown)
        {
            if (!Enum.TryParse(value, ignoreCase: true, out MicrophonePermissionEnum parsed))
            {
                return fallback;
            }

            return parsed;
        }

        /// <summary>
        /// Timers stop first so no callback reaches the module during disposal. Cancel and module
        /// disposal each have their own try, so a failing cancel still lets the module be disposed.
        /// </summary>
        public override async ValueTask DisposeAsync()
        {
            StopTicker();
            StopExtractTicker();

            if (_module != null)
            {
                try
                {
                    await _module.InvokeVoidAsync("cancel");
                }
                catch { }

                try
                {
                    await _module.DisposeAsync();
                }
                catch { }
            }

            _selfRef?.Dispose();
            await base.DisposeAsync();
        }

        /// <summary>
        /// These classes receive the JSON returned by the module's exports, so their property names
        /// must match the fields the module returns.
        /// </summary>
        private class AudioDevice
        {
            public string? DeviceId { get; set; }
            public string? Label { get; set; }
        }

        private class ProbeResult
        {
            public string? Permission { get; set; }
            public string? SelectedDeviceId { get; set; }
            public List<AudioDevice> Devices { get; set; } = [];
        }

        private class RecorderStatus
        {
            public string? RecorderState { get; set; }
            /// <summary>
            /// ElapsedMs is the only field of RecorderStatus this component reads.
            /// </summary>
            public double ElapsedMs { get; set; }
            public bool HasRecording { get; set; }
        }

        private class StopResult
        {
            public string? MimeType { get; set; }
            /// <summary>
            /// A value of 0 here is treated as no audio captured, both after stop and after
            /// loadBlob.
            /// </summary>
            public long OriginalBytes { get; set; }
            public double RecordMs { get; set; }
            public string? PlaybackUrl { get; set; }
        }

        private class ProcessResult
        {
            public long WavBytes { get; set; }
            public int Samples { get; set; }
            public double OriginalSampleRate { get; set; }
            public int OriginalChannels { get; set; }
            public double DurationMs { get; set; }
            public double DecodeMs { get; set; }
            public double EncodeMs { get; set; }
            /// <summary>
            /// Defaults to an empty array, which TranscribeCurrentBlob rejects as a decoding
            /// failure.
            /// </summary>
            public byte[] Wav { get; set; } = [];
        }

        private class PlaybackInfo
        {
            public double DurationMs { get; set; }
        }

        public enum FormState { Idle, Recording, Processing, Playback }

        public enum InputMode { Voice, Text }
    }

}
