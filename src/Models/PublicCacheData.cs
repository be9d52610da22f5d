/*
 * Cache of the current language, the available languages, QR scanning devices and three toggles.
 * Set refreshes an existing instance in place.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Landeza.Shared.Data;
using Landeza.Shared.Resources;
using BlazorZXingJs;

namespace Landeza.Client.SharedComponents.Models;

public class PublicCacheData
{
    /// <summary>
    /// Copies every field from updatedData into this instance and returns this for chaining. Both
    /// lists are copied with ToList, so later changes to updatedData's lists do not reach this
    /// instance, and a null argument or list throws.
    /// </summary>
    public PublicCacheData Set(PublicCacheData updatedData)
    {
        CurrentLanguageCode = updatedData.CurrentLanguageCode;
        Languages = updatedData.Languages.ToList();
        QrCodeDevices = updatedData.QrCodeDevices.ToList();
        IsScanOnByDefault = updatedData.IsScanOnByDefault;
        IsDataPersisted = updatedData.IsDataPersisted;
        IsServicePingOn = updatedData.IsServicePingOn;
        
        return this;
    }
    
    [Required(ErrorMessageResourceType = typeof(ErrorsResource), ErrorMessageResourceName = "Required")]
    [Display(Name = "LanguageId", ResourceType = typeof(FieldsNameResource))]
    public string? CurrentLanguageCode { get; set; }
    public List<ViewLanguage> Languages { get; set; } = [];
    public List<MediaDeviceInfo> QrCodeDevices { get; set; } = [];
    public bool IsScanOnByDefault { get; set; } = true;
    public bool IsDataPersisted { get; set; }
    public bool IsServicePingOn { get; set; }
}
