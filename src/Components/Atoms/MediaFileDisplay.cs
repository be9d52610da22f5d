/*
 * Renders a byte array with a MIME type as an inline img or video element whose source is a data
 * URL. FileData and FileType setters call UpdateFileUrl on change, and it only yields a URL once
 * both are present. Image types become an img. Video types become a looping, muted video with a
 * source element. Any other type shows a localized message, while missing data renders nothing.
 */
#pragma warning disable CA1861

using System;
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.AspNetCore.Components;
using Landeza.Client.SharedComponents.Helpers;
using Microsoft.AspNetCore.Components.Rendering;

namespace Landeza.Client.SharedComponents.Components.Atoms;

public class MediaFileDisplay : LocalizableComponentBase
{
    private byte[] _fileData;

    private string _fileType;

    [Parameter]
    public string AltText { get; set; }

    [Parameter]
    public string CssClass { get; set; }

    [Parameter]
    public byte[] FileData
    {
        get => _fileData;
        set
        {
            // A reference comparison: assigning the same array instance again is not treated as a
            // change.
            if (_fileData != value)
            {
                _fileData = value;
                UpdateFileUrl();
            }
        }
    }

    [Parameter]
    public string FileType
    {
        get => _fileType;
        set
        {
            if (_fileType != value)
            {
                _fileType = value;
                UpdateFileUrl();
            }
        }
    }

    [Parameter]
    public bool IsAutoplay { get; set; } = true;

    [Parameter]
    public bool HasControls { get; set; } = true;

    private string FileUrl { get; set; }

    [Parameter(CaptureUnmatchedValues = true)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public Dictionary<string, object> Attributes { get; set; } = new();

    private void UpdateFileUrl()
    {
        // Either input missing leaves FileUrl null, and the render method then returns without
        // output.
        if (_fileData == null || string.IsNullOrEmpty(_fileType))
        {
            FileUrl = null;
            return;
        }

        // The URL embeds the whole file as Base64, so the markup grows with the size of the file.
        FileUrl = SUtility.GetDataUrl(_fileType, Convert.ToBase64String(_fileData));
        StateHasChanged(); // Ensure the component re-renders
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (string.IsNullOrEmpty(FileUrl))
        {
            return;
        }

        // Type prefixes decide the element: "image/png" gives an img, "video/mp4" gives a video,
        // and "application/pdf" reaches the localized message.
        if (FileType.StartsWith("image/"))
        {
            builder.OpenElement(0, "img");
            builder.AddAttribute(1, "src", FileUrl);
            builder.AddAttribute(2, "alt", AltText);
            builder.AddAttribute(3, "class", CssClass);
            builder.AddMultipleAttributes(4, Attributes);
            builder.CloseElement();
        }
        else if (FileType.StartsWith("video/"))
        {
            builder.OpenElement(0, "video");
            builder.AddAttribute(1, "alt", AltText);
            builder.AddAttribute(2, "class", CssClass);
            // Blazor renders a true boolean attribute as present and omits a false one, so
            // HasControls and IsAutoplay switch these attributes on or off.
            builder.AddAttribute(3, "controls", HasControls);
            builder.AddAttribute(4, "autoplay", IsAutoplay);
            builder.AddAttribute(5, "playsinline", true);
            // Muted, playsinline and loop are always on, unlike controls and autoplay.
            builder.AddAttribute(6, "muted", true);
            builder.AddAttribute(7, "loop", true);
            builder.AddMultipleAttributes(8, Attributes);
            // The data URL and MIME type go on a nested source element rather than on the video
            // element itself.
            builder.OpenElement(9, "source");
            builder.AddAttribute(10, "src", FileUrl);
            builder.AddAttribute(11, "type", FileType);
            builder.CloseElement();
            builder.CloseElement();
        }
        else
        {
            // The message is resolved through Localizer and cast to string before it is added as
            // text content.
            builder.AddContent(0, (string)Localizer["Unsupported file type"]);
        }
    }
}
