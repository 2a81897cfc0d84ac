// Stand-in for the ThoughtWorks.QRCode library (QR code encoder), which no package registry serves.
// QRCodeEncoder hands the work on to ZXing.Net; only the members PayCodePanel and PublicEvevt.SetBarCode use exist.
using System.Drawing;
using System.Text;
using ZXing;
using ZXing.QrCode;

namespace ThoughtWorks.QRCode.Codec
{
    public class QRCodeEncoder
    {
        // Pixels per module, the encoder's usual size.
        private const int Scale = 4;

        /// <summary>QR version 1-40 (module grid 17 + 4 × version); 0 lets the encoder choose.</summary>
        public int QRCodeVersion { get; set; }

        /// <summary>A bitmap of the QR code for content, whose bytes are written in the given encoding.</summary>
        public Bitmap Encode(string content, Encoding encoding)
        {
            var options = new QrCodeEncodingOptions
            {
                CharacterSet = encoding.WebName.ToUpperInvariant(),
                Margin = 0
            };
            if (QRCodeVersion > 0)
            {
                options.QrVersion = QRCodeVersion;
                options.Width = options.Height = (17 + 4 * QRCodeVersion) * Scale;
            }
            var writer = new BarcodeWriter { Format = BarcodeFormat.QR_CODE, Options = options };
            return writer.Write(content);
        }
    }
}
