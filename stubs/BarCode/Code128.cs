// Stand-in for the BarCode library's Code128 generator, which no package registry serves.
// It hands the work on to ZXing.Net's CODE_128 writer; only the members PrintPay uses exist.
using System.Drawing;
using ZXing;
using ZXing.Common;
using ZXing.Rendering;

namespace BarCode
{
    public class Code128
    {
        /// <summary>The Code 128 code set asked for. ZXing chooses the code sets itself from the value.</summary>
        public enum Encode
        {
            Code128A
        }

        /// <summary>Font of the value written under the bars; null draws the bars only.</summary>
        public Font ValueFont { get; set; }

        /// <summary>A bitmap of the Code 128 barcode of value, with the value under it in ValueFont.</summary>
        public Bitmap GetCodeImage(string value, Encode type)
        {
            var writer = new BarcodeWriter
            {
                Format = BarcodeFormat.CODE_128,
                Options = new EncodingOptions { Height = 80, Margin = 0, PureBarcode = ValueFont == null }
            };
            if (ValueFont != null)
            {
                writer.Renderer = new BitmapRenderer { TextFont = ValueFont };
            }
            return writer.Write(value);
        }
    }
}
