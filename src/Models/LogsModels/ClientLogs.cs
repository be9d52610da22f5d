/*
 * Holds one client-side log entry and renders it, with any attached exception details, as an HTML
 * fragment of bold labels and line breaks for display.
 */
using System;
using System.Text.Json.Serialization;

namespace Landeza.Client.SharedComponents.Models.LogsModels
{
    public class ClientLogs
    {
        /// <summary>
        /// Id is left out of serialized JSON while it holds 0, its default value.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public int Id { get; set; }
        public string Where { get; set; }
        public string WarningMessage { get; set; }
        /// <summary>
        /// Defaults to local time, not UTC, at the moment the entry is constructed.
        /// </summary>
        public DateTime TimeStamp { get; set; } = DateTime.Now;
        public ClientLogException Exception { get; set; }
        /// <summary>
        /// Both branches emit the same labels in the same order, so callers can rely on a fixed
        /// layout.
        /// </summary>
        public string ErrorMessage()
        {
            // The inner-exception line is added only when that message is present; otherwise every
            // field falls back to "N/A", and an entry with no Exception shows its WarningMessage.
            if(Exception?.InnerExceptionMessage != null) 
            { 
            // Exception is known to be non-null here because the null-conditional check above
            // passed.
            return $"<b>Type</b>: {Exception.Type ?? "N/A"} <b>HelpLink</b>: {Exception.HelpLink ?? "N/A"} <b>HResult</b>: {Exception.HResult ?? "N/A"}<br>\n<b>Source</b>: {Exception.Source ?? "N/A"} <br><b>StackTrace</b>: {Exception.StackTrace ?? "N/A"} <br><b>MemberName</b>: {Exception.TargetSiteName ?? "N/A"}<br>\n<b>Message</b>: {Exception.Message ?? "N/A"}<br>\n<b>InnerExceptionMessage</b>:{Exception.InnerExceptionMessage ?? "N/A"}";
        
            }else
        
            return $"<b>Type</b>: {Exception?.Type ?? "N/A"} <b>HelpLink</b>: {Exception?.HelpLink ?? "N/A"} <b>HResult</b>: {Exception?.HResult ?? "N/A"}<br>\n<b>Source</b>: {Exception?.Source ?? "N/A"} <br><b>StackTrace</b>: {Exception?.StackTrace ?? "N/A"} <br><b>MemberName</b>: {Exception?.TargetSiteName ?? "N/A"}<br>\n<b>Message</b>: {Exception?.Message ?? WarningMessage ?? "N/A"}";
        }
    }
}
