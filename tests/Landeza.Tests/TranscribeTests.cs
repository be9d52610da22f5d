using System.Text;
using Bunit;
using Landeza.Client.SharedComponents.Components.Inputs;
using Landeza.Client.SharedComponents.Pages.Settings;
using Landeza.Client.SharedComponents.Services;
using Landeza.Client.SharedComponents.Storage;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.AspNetCore.Components.Forms;

namespace Landeza.Tests;

/// <summary>
/// Drives the transcription demo on the admin settings page through a scripted browser module and a
/// test backend, and checks recording, file import, text extraction and the error messages.
/// </summary>
public class TranscribeTests : AppTestContext
{
    /// <summary>"Hello world, this is a test" spoken by espeak-ng, as the microphone module sends it: 16 kHz mono 16-bit WAV.</summary>
    static readonly byte[] Hello = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "hello.wav"));

    /// <summary>The admin demo on the settings page, with the microphone module answering as a browser with one microphone.</summary>
    async Task<IRenderedComponent<TranscribeAndTransformForm>> Demo(long recordedBytes = 4000, byte[]? wav = null)
    {
        // Each answer is keyed by the module call's identifier and receives the call's arguments.
        Browser.Answers["probe"] = _ => new { Permission = "granted", Devices = new[] { new { DeviceId = "mic1", Label = "Fake mic" } } };
        Browser.Answers["stop"] = _ => new { MimeType = "audio/webm", OriginalBytes = recordedBytes };
        // The answer echoes the MIME type passed second and the byte length of the blob passed
        // first.
        Browser.Answers["loadBlob"] = a => new { MimeType = a[1], OriginalBytes = ((byte[])a[0]!).LongLength };
        // With no WAV given, process returns null, which the form shows as a decoding failure.
        Browser.Answers["process"] = _ => wav is null ? null : new { Wav = wav, WavBytes = wav.LongLength, DurationMs = 1500 };
        Browser.Answers["attachPlayback"] = _ => new { DurationMs = 1500 };
        await SignInAsync("admin");
        var page = RenderPage<SettingsGeneral>("/settings/main");
        // The capture button appears only once the page has rendered the form, so waiting for it
        // keeps the test from finding nothing.
        page.WaitForAssertion(() => Assert.Contains("Start capture", page.Markup));
        return page.FindComponent<TranscribeAndTransformForm>();
    }

    // Timers and HTTP answers re-render from other threads, so a lookup is retried until the render settles.
    static void Click(IRenderedComponent<TranscribeAndTransformForm> form, string label) =>
        form.WaitForAssertion(() => form.FindAll("button").First(b => b.TextContent.Trim() == label).Click());

    [Fact]
    public async Task An_admin_records_pauses_resumes_stops_and_gets_the_transcription_back_editable()
    {
        var form = await Demo(wav: Hello);

        Click(form, "Start capture");
        Click(form, "Pause");
        Click(form, "Resume");
        Click(form, "Stop");

        form.WaitForAssertion(() => Assert.StartsWith("hello world", form.Find("textarea").GetAttribute("value")));
        // start receives the device id from the probe answer.
        Assert.Contains(Browser.Calls, c => c.Identifier == "start" && (string?)c.Args[0] == "mic1");
        // The browser calls are filtered to the recording steps, so probe and other calls do not
        // affect the expected order.
        Assert.Equal(["start", "pause", "resume", "stop", "process", "attachPlayback"],
            Browser.Calls.Select(c => c.Identifier).Where(i => i is "start" or "pause" or "resume" or "stop" or "process" or "attachPlayback"));
        form.Find("textarea").Input("A recording, edited.");
        form.WaitForAssertion(() => Assert.Equal("A recording, edited.", form.Find("textarea").GetAttribute("value")));
    }

    [Fact]
    public async Task An_admin_types_key_value_lines_and_the_json_for_the_target_form_shows()
    {
        var form = await Demo();
        Click(form, "text");

        form.Find("textarea").Input("title: Hello\ncount: 3");
        Click(form, "Update form");

        // The JSON lands in the page's last textarea, outside the form component, so it is read
        // from Root; "3" becomes a number while "Hello" stays a string.
        Root.WaitForAssertion(() => Assert.Equal("{\"title\":\"Hello\",\"count\":3}",
            Root.FindComponent<SettingsGeneral>().FindAll("textarea").Last().GetAttribute("value")));
    }

    [Theory]
    [InlineData(0, "RIFF", "No audio captured.")]
    [InlineData(4000, null, "Audio decoding failed.")]
    [InlineData(4000, "RIFF....WAVEjunk", "The audio is not a WAV recording.")]
    public async Task A_failed_recording_shows_why_and_the_form_stays_ready_to_record(long recordedBytes, string? wav, string message)
    {
        // Zero recorded bytes gives "No audio captured.", and a null WAV makes process answer
        // null.
        var form = await Demo(recordedBytes, wav is null ? null : Encoding.ASCII.GetBytes(wav));

        Click(form, "Start capture");
        Click(form, "Stop");

        form.WaitForAssertion(() =>
        {
            Assert.Contains(message, form.Find(".mud-alert").TextContent);
            // After the error the capture button is back, so a new recording can start.
            Assert.Contains("Start capture", form.Markup);
        });
    }

    [Fact]
    public async Task An_imported_file_over_20_MB_is_refused_with_a_message_and_one_within_is_transcribed()
    {
        var form = await Demo(wav: Hello);

        // 20 × 1024 × 1024 + 1 is one byte over the 20 MB limit.
        form.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary(new byte[20 * 1024 * 1024 + 1], "big.wav", contentType: "audio/wav"));
        form.WaitForAssertion(() => Assert.Contains("exceeds the maximum allowed size", form.Find(".mud-input-error").TextContent));
        // The oversized file is refused before any blob is handed to the browser module.
        Assert.DoesNotContain(Browser.Calls, c => c.Identifier == "loadBlob");

        form.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary(Hello, "note.wav", contentType: "audio/wav"));
        form.WaitForAssertion(() => Assert.StartsWith("hello world", form.Find("textarea").GetAttribute("value")));
    }

    [Fact]
    public async Task Empty_input_is_refused_and_a_refused_extraction_shows_its_message()
    {
        var form = await Demo();
        // Whitespace-only text counts as empty.
        Assert.Equal("Empty text.", (await Get<ILlmExtractionService>().Extract(" ", "InsertDiscussionForm")).ErrorMessage);
        Assert.Equal("No audio captured.", (await Get<ITranscriptionService>().Transcribe([], "auto")).ErrorMessage);
        Click(form, "text");
        // In text mode with an empty textarea, the update button is disabled.
        Assert.True(form.FindAll("button").Single(b => b.TextContent.Contains("Update form")).HasAttribute("disabled"));

        // The session ends on the server while the page is open.
        BackendStore.Revoke(Get<IUpdatedStorage<DefaultDbDexieStorage>>().GetLocalSync<AccessToken>("Tkn")!.Value);
        // The request now goes out with a revoked token, and its Unauthorized answer must reach
        // the alert.
        form.Find("textarea").Input("title: Hello");
        Click(form, "Update form");

        form.WaitForAssertion(() => Assert.Contains("Unauthorized", form.Find(".mud-alert").TextContent));
    }
}
