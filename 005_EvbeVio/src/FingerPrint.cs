/*
 * Identifies a registered customer by fingerprint: it takes the first connected DigitalPersona
 * reader, captures one finger asynchronously and compares it with every stored template in
 * cashier_users. CompareFingerPrint picks and opens the reader, then StartCaptureAsync hooks
 * CompareMatch to the reader's capture event and CaptureFingerAsync starts the capture after
 * GetStatus has checked the device. When the event fires, CompareMatch validates the result with
 * CheckCaptureResult, extracts an ANSI FMD into secondFinger and walks the database rows, leaving
 * the matched row's mobile number in UserMobile. Errors surface as message boxes through
 * SendMessage, and CancelCaptureAndCloseReader releases the reader.
 */
using System;
using System.Linq;
using DPUruNet;
using System.Windows;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace EvbeVio
{
    class FingerPrint
    {
        /// <summary>
        /// 指纹指令发送类型
        /// </summary>
        public enum Action2
        {
            /// <summary>
            /// 发送图片类型
            /// </summary>
            SendBitmap,
            /// <summary>
            /// 发送消息类型
            /// </summary>
            SendMessage            
        }
        /// <summary>
        /// 指纹事件
        /// </summary>
        private delegate void SendMessageCallback(Action2 action, Object payload);
        /// <summary>
        /// Rebuilt from each database row in turn inside CompareMatch's loop; its value only
        /// matters for the comparison of that one row.
        /// </summary>
        Fmd firstFinger;
        Fmd secondFinger;
        /// <summary>
        /// Empty means no match: CompareMatch clears it before every search and sets it from the
        /// first row scoring below the threshold.
        /// </summary>
        private string UserMobile = "";
        internal Reader currentReader;
        internal ReaderCollection _readers;
        /// <summary>
        /// 开始指纹核对
        /// </summary>
        private void StartFinFinger()
        {
            CompareFingerPrint();
        }

        public Reader CurrentReader
        {
            get { return currentReader; }
            set { currentReader = value; }
        }
        /// <summary>
        /// 打开指纹读取器
        /// </summary>
        internal bool OpenReader()
        {
            Constants.ResultCode result = Constants.ResultCode.DP_DEVICE_FAILURE;

            //打开读取器
            result = currentReader.Open(Constants.CapturePriority.DP_PRIORITY_COOPERATIVE);

            // A non-success code is shown and false is returned; the callers then stop, as they
            // do when no reader is attached.
            if (result != Constants.ResultCode.DP_SUCCESS)
            {
                System.Windows.Forms.MessageBox.Show("Error:  " + result);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 开始指纹捕获
        /// </summary>
        /// <param name="OnCaptured">指纹捕获回调</param>
        internal bool StartCaptureAsync(Reader.CaptureCallback OnCaptured)
        {
            //设置指纹捕获事件关联的方法
            currentReader.On_Captured += new Reader.CaptureCallback(OnCaptured.Invoke);

            // True only means the capture started; the image arrives later through the capture
            // event handled by the registered callback.
            if (!CaptureFingerAsync())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 捕获指纹(异步执行)
        /// </summary>
        /// <returns> true if no exceptions or error codes </returns>
        private bool CaptureFingerAsync()
        {
            try
            {
                // Status is checked first so a reader needing calibration is calibrated and one
                // that is neither ready nor busy throws before capture is requested; that throw
                // ends in the catch below.
                GetStatus();

                //开始指纹捕获
                Constants.ResultCode captureResult = currentReader.CaptureAsync(Constants.Formats.Fid.ANSI, Constants.CaptureProcessing.DP_IMG_PROC_DEFAULT, currentReader.Capabilities.Resolutions[0]);
                // A non-success code is rethrown so it shares the one message-box path with status
                // errors.
                if (captureResult != Constants.ResultCode.DP_SUCCESS)
                {
                    throw new Exception("" + captureResult);
                }

                return true;
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Error:  " + ex.Message);
            }

            return false;
        }

        /// <summary>
        /// 获取指纹读取器状态
        /// </summary>
        /// <exception cref="Exception">
        /// 当指纹读取器状态检测异常的时候
        /// </exception>
        private void GetStatus()
        {
            Constants.ResultCode result = currentReader.GetStatus();

            if (result != Constants.ResultCode.DP_SUCCESS)
            {
                throw new Exception("" + result);
            }

            // The calibration result isn't checked; the method returns normally and capture
            // proceeds. A busy reader is accepted just like a ready one.
            if (currentReader.Status.Status == Constants.ReaderStatuses.DP_STATUS_NEED_CALIBRATION)
            {
                currentReader.Calibrate();
            }
            else if ((currentReader.Status.Status != Constants.ReaderStatuses.DP_STATUS_READY) &&
                    (currentReader.Status.Status != Constants.ReaderStatuses.DP_STATUS_BUSY))
            {
                throw new Exception("Reader Status - " + currentReader.Status.Status);
            }
        }

        /// <summary>
        /// 指纹事件
        /// </summary>
        internal void SendMessage(Action2 action, object payload)
        {
            try
            {
                // Only text payloads are shown; SendBitmap falls through the switch untouched. A
                // payload that is not a string makes the cast throw into the empty catch.
                switch (action)
                {
                    case Action2.SendMessage:
                        System.Windows.Forms.MessageBox.Show((String)payload);
                        break;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 指纹图片转换
        /// </summary>
        internal Bitmap CreateBitmap(byte[] bytes, int width, int height)
        {
            // Each 8-bit grey sample fills all three 24-bit channels, so the input [10, 200]
            // becomes [10,10,10,200,200,200]; bytes needs width*height samples stored in unpadded
            // rows.
            byte[] rgbBytes = new byte[bytes.Length * 3];

            for (int i = 0; i <= (bytes.Length - 1); i++)
            {
                rgbBytes[(i * 3)] = bytes[i];
                rgbBytes[(i * 3) + 1] = bytes[i];
                rgbBytes[(i * 3) + 2] = bytes[i];
            }
            Bitmap bmp = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            BitmapData data = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
            // Rows are copied one at a time because Stride is padded to a multiple of four bytes:
            // a width of 357 gives 1071 pixel bytes but a 1072-byte stride, while each source row
            // starts at i*width*3.
            for (int i = 0; i <= bmp.Height - 1; i++)
            {
                IntPtr p = new IntPtr(data.Scan0.ToInt64() + (data.Stride * i));
                System.Runtime.InteropServices.Marshal.Copy(rgbBytes, i * bmp.Width * 3, p, bmp.Width * 3);
            }
            bmp.UnlockBits(data);
            return bmp;
        }

        /// <summary>
        /// 取消指纹捕获并关闭读取器
        /// </summary>
        
        internal void CancelCaptureAndCloseReader()
        {
            // The null check covers a reader that was never chosen; capture is cancelled before
            // Dispose closes the reader.
            if (currentReader != null)
            {
                currentReader.CancelCapture();
                //关闭读取器
                currentReader.Dispose();
            }
        }

        /// <summary>
        /// 比对指纹
        /// </summary>
        private void CompareFingerPrint()
        {
            //获取所有指纹读取器
            _readers = ReaderCollection.GetReaders();
            // The old reader is disposed before the first reader of the fresh collection replaces
            // it.
            if (CurrentReader != null)
            {
                CurrentReader.Dispose();
                CurrentReader = null;
            }

            //获取第1个指纹读取器
            if (_readers.Count == 0)
            {
                return;
            }
            CurrentReader = _readers[0];
            bool open;
            // A reader that does not open ends the call, as no reader does above.
            //打开指纹读取器
            open = OpenReader();
            if (!open)
            {
                return;
            }
            //开始指纹捕获
            StartCaptureAsync(this.CompareMatch);
        }

        /// <summary>
        /// 检查指纹捕获结果
        /// </summary>
        /// <param name="captureResult">指纹捕获结果</param>
        /// <returns>true:结果有效 false:无效的结果</returns>
        /// <exception cref="Exception">
        /// 当发送错误的捕获结果的时候
        /// </exception>
        internal bool CheckCaptureResult(CaptureResult captureResult)
        {
            // Null Data with a success code and cancelled quality is a cancelled capture and
            // returns false quietly; any other null-Data case throws. When Data is present the
            // method returns true whatever ResultCode says.
            if (captureResult.Data == null)
            {
                if (captureResult.ResultCode != Constants.ResultCode.DP_SUCCESS)
                {
                    throw new Exception("" + captureResult.ResultCode);
                }

                // Send message if quality shows fake finger
                if (captureResult.Quality != Constants.CaptureQuality.DP_QUALITY_CANCELED)
                {
                    throw new Exception("Quality - " + captureResult.Quality);
                }

                return false;
            }
            return true;
        }

        /// <summary>
        /// SQL字符串值转义
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            // Null passes through unchanged. Backslashes and single quotes are each doubled, so
            // a'b\c becomes a''b\\c before it is placed between quotes in the SQL text.
            if (value == null)
            {
                return value;
            }
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// 指纹核对请求
        /// </summary>
        private void CompareMatch(CaptureResult captureResult)
        {
            // This first block only validates and passes each view to SendMessage; a false check
            // returns from the whole method, so a cancelled capture is never matched.
            try
            {
                // Check capture quality and throw an error if bad.
                if (!CheckCaptureResult(captureResult)) return;
                foreach (Fid.Fiv fiv in captureResult.Data.Views)
                {
                    using (Bitmap bmp = CreateBitmap(fiv.RawImage, fiv.Width, fiv.Height))
                    {
                        SendMessage(Action2.SendBitmap, bmp);
                    }
                }
            }
            catch (Exception ex)
            {
                SendMessage(Action2.SendMessage, "Error:  " + ex.Message);
            }

            // The check is repeated because an exception in the first block is caught there, and
            // control would otherwise go on to extraction.
            try
            {
                // Check capture quality and throw an error if bad.
                //If it is a fake finger, Send error message
                if (!CheckCaptureResult(captureResult)) return;

                // Create Fmd from fid.  Throw if the result is not successful.
                DataResult<Fmd> resultConversion = FeatureExtraction.CreateFmdFromFid(captureResult.Data, Constants.Formats.Fmd.ANSI);
                // The code is shown here and again, with the 异常 prefix, when the throw reaches the
                // outer catch.
                if (resultConversion.ResultCode != Constants.ResultCode.DP_SUCCESS)
                {
                    SendMessage(Action2.SendMessage, "" + resultConversion.ResultCode);
                    throw new Exception("" + resultConversion.ResultCode);
                }

                // Cleared first so a number from an earlier capture can't survive a search that
                // finds nothing.
                UserMobile = "";
                secondFinger = resultConversion.Data;


                //数据库中查找一致信息。
                SuperClass.FeedBack<System.Data.DataTable> r = GlovalVariable.superclass.SelectMySQL("select id,name,mobile_phone,fingerprint_template,vip_card,mobile_fingerprint from `cashier_users` where `fingerprint_template` !=''");
                if (r.result.Rows.Count != 0)
                {
                    for (int i = 0; i < r.result.Rows.Count; i++)
                    {
                        // Each row has its own catch, so one bad row is skipped and the loop goes
                        // on: a template under five characters makes Substring throw, and
                        // decryption, deserialization or comparison errors land here too.
                        try
                        {
                            //此处判断数据库中的数据是写入时AES加密还是CTR加密的，然后进行统一处理（参与匹配前必须是CTR加密）
                            if (r.result.Rows[i]["fingerprint_template"].ToString().Substring(0, 5) == "<?xml")
                            {
                                //AES加密的，转CTR加密入库后才可以比对。
                                string str = GlovalVariable.superclass.AESEncrypt(r.result.Rows[i]["fingerprint_template"].ToString());
                                //更新数据库对应指纹模型信息，改为CtrAES加密
                                SuperClass.FeedBack<Int32> q = GlovalVariable.superclass.UpdateMySQL("update `cashier_users` set `fingerprint_template`='" + EscapeSqlValue(str) + "' where `id`='" + EscapeSqlValue(r.result.Rows[i]["id"].ToString()) + "'");
                                // firstFinger is rebuilt only after the re-encrypted value has
                                // been stored, by decrypting that same value back to XML.
                                if (q.status)
                                {
                                    firstFinger = Fmd.DeserializeXml(GlovalVariable.superclass.AESDecrypt(str));
                                }
                                else
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                GlovalVariable.superclass.AESDecrypt(r.result.Rows[i]["fingerprint_template"].ToString());
                                firstFinger = Fmd.DeserializeXml(GlovalVariable.superclass.AESDecrypt(r.result.Rows[i]["fingerprint_template"].ToString()));
                            }

                            // View 0 of each FMD is compared; the score measures dissimilarity, so
                            // lower means more alike.
                            CompareResult comparisonResult = Comparison.Compare(firstFinger, 0, secondFinger, 0);
                            if (comparisonResult.ResultCode != Constants.ResultCode.DP_SUCCESS)
                            {
                                throw new Exception("" + comparisonResult.ResultCode);
                            }
                            // A score below the fixed threshold counts as a match; rows are tried
                            // in query order and break stops at the first match, so later rows are
                            // never compared.
                            if (comparisonResult.Score < 0x53e2)
                            {
                                UserMobile = r.result.Rows[i]["mobile_phone"].ToString();
                                string UserVIPCARD = r.result.Rows[i]["vip_card"].ToString();
                                string UserName = r.result.Rows[i]["name"].ToString();

                                break;
                            }
                        }
                        catch
                        {
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                SendMessage( Action2.SendMessage,"异常!错误:  " + ex.Message);
            }
        }
    }
}
