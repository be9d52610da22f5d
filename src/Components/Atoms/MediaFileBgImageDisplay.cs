/*
 * Turns a byte array and a MIME type into a data URL and uses it as the CSS background image of a
 * div, with ChildContent rendered inside. Both parameter setters rebuild the URL through
 * UpdateFileUrl when their value changes, so the URL tracks whichever parameter arrives last.
 * Image types are rendered; other types with a URL show a localized message instead.
 */
#pragma warning disable CA1861

using System;
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.AspNetCore.Components;
using Landeza.Client.SharedComponents.Helpers;
using Microsoft.AspNetCore.Components.Rendering;

namespace Landeza.Client.SharedComponents.Components.Atoms;

public class MediaFileBgImageDisplay : LocalizableComponentBase
{
    private byte[] _fileData;

    private string _fileType;

    [Parameter]
    public string CssClass { get; set; }

    [Parameter]
    public string AltText { get; set; }

    [Parameter]
    public RenderFragment ChildContent { get; set; }

    [Parameter]
    public byte[] FileData
    {
        get => _fileData;
        set
        {
            // Arrays are compared by reference, so changing the bytes inside the same array does
            // not rebuild the URL.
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

    private string FileUrl { get; set; }

    [Parameter(CaptureUnmatchedValues = true)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public Dictionary<string, object> Attributes { get; set; } = new();

    private void UpdateFileUrl()
    {
        // The URL is cleared until both the bytes and a non-empty type are present, and in that
        // case the render method outputs nothing.
        if (_fileData == null || string.IsNullOrEmpty(_fileType))
        {
            FileUrl = null;
            return;
        }

        // The bytes are Base64-encoded and passed with the type to SUtility.GetDataUrl to build
        // the URL used by the render method.
        FileUrl = SUtility.GetDataUrl(_fileType, Convert.ToBase64String(_fileData));
        StateHasChanged(); // Ensure the component re-renders
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (string.IsNullOrEmpty(FileUrl))
        {
            return;
        }

        // Only MIME types beginning with "image/" get a background div; any other type falls
        // through to the message.
        if (FileType.StartsWith("image/"))
        {
            builder.OpenElement(0, "div");
            // The data URL is placed in single quotes inside the CSS url() value.
            builder.AddAttribute(1, "style", $"background-image:url('{FileUrl}')");
            builder.AddAttribute(2, "class", CssClass);
            builder.AddAttribute(3, "title", AltText);
            // Attributes not matched by other parameters are captured in Attributes and copied
            // onto the div.
            builder.AddMultipleAttributes(4, Attributes);
            builder.AddContent(4, ChildContent);
            builder.CloseElement();
        }
        else
        {
            builder.AddContent(0, (string)Localizer["Unsupported file type"]);
        }
    }
}
