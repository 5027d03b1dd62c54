/*
 * Copies one object from a connected device into a file by opening a WPD resource stream and
 * pumping it into a FileStream in 64 KiB blocks. CopyFromDeviceToPathAsync checks the connection
 * and the token, creates or truncates the target file, and gets the source stream through the
 * content fetcher. It then runs the copy loop synchronously and gets back an already completed
 * task. Once the loop is entered, it closes the file and releases both COM stream references
 * whether the copy finishes, is cancelled or fails.
 */
namespace WpdNet.Lib.Services
{
    using System;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Threading.Tasks;
    using PortableDeviceApiLib;
    using ComTypes = System.Runtime.InteropServices.ComTypes;
    using WpdNet.Lib.Exception;
    using WpdNet.Lib.Model;

    public class DeviceTransferor : IDeviceTransferer
    {
        private readonly IDeviceContentFetcher _deviceContentFetcher;
        /// <summary>
        /// Bytes asked for per Read call; it stays fixed whatever transfer size the device reports.
        /// </summary>
        private const int BufferSize = 65536;

        public DeviceTransferor(IDeviceContentFetcher deviceContentFetcher)
        {
            _deviceContentFetcher = deviceContentFetcher;
        }

        public async Task<DeviceTransferorResult> CopyFromDeviceToPathAsync(WpdRootEntry device, string itemId, string targetFullPath, CancellationToken token)
        {
            if (!device.IsConnected)
            {
                throw new WpdNotConnectedException();
            }

            token.ThrowIfCancellationRequested();

            // FileMode.Create replaces any existing file at the target path.
            var fileStream = new System.IO.FileStream(targetFullPath, System.IO.FileMode.Create, System.IO.FileAccess.Write);
            var result = new DeviceTransferorResult();
            var wpdSourceStream = GetStream(device, itemId);
            // Success becomes true only when the copy returns; failure and cancellation surface as
            // exceptions, not as false.
            result.Success = await TransferWpdStreamToTargetStreamAsync(wpdSourceStream, fileStream, token);

            return result;
        }

        private IStream GetStream(WpdRootEntry device, string itemId)
        {
            var deviceResources = _deviceContentFetcher.GetPortableDeviceResources(device);
            uint optimalTransferSize = 0;
            _tagpropertykey transferProperty = Model.Properties.TransferProperty.Create();
            // Mode 0 is STGM_READ, so the stream is opened read-only. The stream opened is the one
            // named by the transfer property key.
            deviceResources.GetStream(itemId, ref transferProperty, 0, ref optimalTransferSize, out IStream sourceStream);

            return sourceStream;
        }

        /// <summary>
        /// Runs synchronously despite the Task return type. unsafe is needed to hand the address of
        /// the local bytesRead to Read as its byte-count pointer.
        /// </summary>
        private unsafe Task<bool> TransferWpdStreamToTargetStreamAsync(IStream wpdStream, System.IO.Stream targetStream, CancellationToken token)
        {
            ComTypes.IStream sourceStream = (ComTypes.IStream)wpdStream;
            byte[] buffer = new byte[BufferSize];
            int bytesRead = 0;

            // The loop ends after a read of 0 bytes, or when cancellation is seen after a block
            // was written, so a cancelled copy leaves a partial file.
            do
            {
                try
                {
                    // Read stores the number of bytes it got through this pointer into bytesRead,
                    // which lives on the stack and so is not moved while the pointer is used.
                    System.IntPtr bytesPointer = new System.IntPtr(&bytesRead);
                    sourceStream.Read(buffer, BufferSize, bytesPointer);
                    targetStream.Write(buffer, 0, bytesRead);
                }
                catch (System.Exception)
                {
                    ReleaseAll(wpdStream, sourceStream, targetStream);
                    throw;
                }
            } while (!token.IsCancellationRequested && bytesRead > 0);

            ReleaseAll(wpdStream, sourceStream, targetStream);

            // Cancellation is reported only after the file and streams have been released.
            token.ThrowIfCancellationRequested();

            return Task.FromResult(true);
        }

        private static void ReleaseAll(IStream wpdStream, ComTypes.IStream sourceStream, System.IO.Stream targetStream)
        {
            targetStream.Close();
            // Only a COM object holds a reference to release; ReleaseComObject throws for any
            // other object, and always where there is no COM (Linux).
            if (Marshal.IsComObject(sourceStream))
            {
                Marshal.ReleaseComObject(sourceStream);
                Marshal.ReleaseComObject(wpdStream);
            }
        }
    }
}
