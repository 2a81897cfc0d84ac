using System;
using System.Runtime.InteropServices;

namespace EvbeVio
{
    internal static class NativeMethods
    {
        /// <summary>Frees the GDI bitmap handle from Bitmap.GetHbitmap (member.xaml.cs, PayCodePanel, PublicEvevt.SetBarCode, SetReCharge).</summary>
        [DllImport("gdi32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool DeleteObject(IntPtr hObject);
    }
}
