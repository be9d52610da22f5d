// Stand-in for package Blazor.DownloadFileFast, written from the library's callers: saves bytes as a file.
export function download(fileName, bytes, contentType) {
    const url = URL.createObjectURL(new Blob([bytes], { type: contentType }));
    const a = document.createElement('a');
    a.href = url;
    a.download = fileName;
    document.body.appendChild(a);
    a.click();
    a.remove();
    setTimeout(() => URL.revokeObjectURL(url), 10000);
    return true;
}
