// Stand-in for the DigitalPersona U.are.U .NET SDK (DPUruNet), a fingerprint-reader driver that no package
// registry serves. A reader is a device, so this stand-in finds none: ReaderCollection.GetReaders() is empty
// and every caller takes its own "no device" branch. Only the members the cashier program uses exist.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DPUruNet.Constants
{
    public enum ResultCode { DP_SUCCESS, DP_DEVICE_FAILURE }

    public enum CapturePriority { DP_PRIORITY_COOPERATIVE }

    public enum CaptureProcessing { DP_IMG_PROC_DEFAULT }

    public enum ReaderStatuses { DP_STATUS_READY, DP_STATUS_BUSY, DP_STATUS_NEED_CALIBRATION }

    public enum CaptureQuality { DP_QUALITY_CANCELED }

    public static class Formats
    {
        public enum Fid { ANSI }

        public enum Fmd { ANSI }
    }
}

namespace DPUruNet
{
    using DPUruNet.Constants;

    /// <summary>The readers attached to this machine: the stand-in has no driver, so it finds none.</summary>
    public class ReaderCollection : ReadOnlyCollection<Reader>
    {
        private ReaderCollection() : base(new List<Reader>()) { }

        public static ReaderCollection GetReaders()
        {
            return new ReaderCollection();
        }
    }

    /// <summary>A fingerprint reader. Never created by this stand-in; without a device every call fails.</summary>
    public class Reader : IDisposable
    {
        public delegate void CaptureCallback(CaptureResult result);

        public event CaptureCallback On_Captured;

        private Reader() { }

        public ReaderStatus Status { get; } = new ReaderStatus();

        public ReaderCapabilities Capabilities { get; } = new ReaderCapabilities();

        public ResultCode Open(CapturePriority priority) { return ResultCode.DP_DEVICE_FAILURE; }

        public ResultCode GetStatus() { return ResultCode.DP_DEVICE_FAILURE; }

        public ResultCode Calibrate() { return ResultCode.DP_DEVICE_FAILURE; }

        public ResultCode CancelCapture() { return ResultCode.DP_DEVICE_FAILURE; }

        public ResultCode CaptureAsync(Formats.Fid format, CaptureProcessing processing, int resolution)
        {
            return ResultCode.DP_DEVICE_FAILURE;
        }

        public void Dispose() { }
    }

    public class ReaderStatus
    {
        public ReaderStatuses Status { get; internal set; } = ReaderStatuses.DP_STATUS_NEED_CALIBRATION;
    }

    public class ReaderCapabilities
    {
        public int[] Resolutions { get; internal set; } = new int[] { 500 };
    }

    public class CaptureResult
    {
        public Fid Data { get; internal set; }

        public ResultCode ResultCode { get; internal set; }

        public CaptureQuality Quality { get; internal set; }
    }

    /// <summary>A captured fingerprint image: its views.</summary>
    public class Fid
    {
        public List<Fiv> Views { get; } = new List<Fiv>();

        public class Fiv
        {
            public byte[] RawImage { get; internal set; }

            public int Width { get; internal set; }

            public int Height { get; internal set; }
        }
    }

    /// <summary>A fingerprint template, kept as the XML text it is stored as.</summary>
    public class Fmd
    {
        private readonly string xml;

        private Fmd(string xml)
        {
            this.xml = xml;
        }

        public static Fmd DeserializeXml(string xml)
        {
            return new Fmd(xml);
        }

        public static string SerializeXml(Fmd fmd)
        {
            return fmd.xml;
        }
    }

    public class DataResult<T>
    {
        public ResultCode ResultCode { get; internal set; }

        public T Data { get; internal set; }
    }

    public class CompareResult
    {
        public ResultCode ResultCode { get; internal set; }

        public int Score { get; internal set; }
    }

    /// <summary>Template extraction is done by the device driver; without it nothing is extracted.</summary>
    public static class FeatureExtraction
    {
        public static DataResult<Fmd> CreateFmdFromFid(Fid fid, Formats.Fmd format)
        {
            return new DataResult<Fmd> { ResultCode = ResultCode.DP_DEVICE_FAILURE };
        }
    }

    /// <summary>Template matching is done by the device driver; without it nothing matches.</summary>
    public static class Comparison
    {
        public static CompareResult Compare(Fmd first, int firstView, Fmd second, int secondView)
        {
            return new CompareResult { ResultCode = ResultCode.DP_DEVICE_FAILURE, Score = int.MaxValue };
        }
    }
}
