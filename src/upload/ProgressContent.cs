/*
 * Wraps another HttpContent so that writing it to the request stream reports progress. The wrapper
 * copies the inner content's headers and streams its bytes across in 4096-byte chunks. After every
 * chunk it calls the callback with the bytes sent so far and the inner Content-Length: for a
 * 10000-byte body the callback sees 4096, 8192 and 10000, each against a total of 10000. Disposing
 * the wrapper also disposes the inner content.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;


namespace upload
{
    public class ProgressContent : HttpContent
    {
        private readonly HttpContent _innerContent;
        private readonly Action<long, long> _progressCallback;

        public ProgressContent(HttpContent innerContent, Action<long, long> progressCallback)
        {
            _innerContent = innerContent ?? throw new ArgumentNullException(nameof(innerContent));
            _progressCallback = progressCallback ?? throw new ArgumentNullException(nameof(progressCallback));

            // Copy headers from inner content
            foreach (var header in innerContent.Headers)
            {
                Headers.Add(header.Key, header.Value);
            }
        }

        protected override async Task SerializeToStreamAsync(Stream stream, TransportContext context)
        {
            var totalBytes = _innerContent.Headers.ContentLength ?? 0;
            var buffer = new byte[4096];
            long uploadedBytes = 0;

            using (var innerStream = await _innerContent.ReadAsStreamAsync())
            {
                int bytesRead;
                while ((bytesRead = await innerStream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                {
                    await stream.WriteAsync(buffer, 0, bytesRead);
                    uploadedBytes += bytesRead;
                    _progressCallback(uploadedBytes, totalBytes);
                }
            }
        }

        protected override bool TryComputeLength(out long length)
        {
            length = _innerContent.Headers.ContentLength ?? 0;
            return true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _innerContent.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
