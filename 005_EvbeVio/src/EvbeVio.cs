/*
 * Posts a customer credit change to the shop server on a background thread so the caller does not
 * wait for the reply. The caller sets threadJSON and then calls ThreadOrderNetwork(40); any other
 * index does nothing. A new call first waits for the previous thread to finish, so only one such
 * post runs at a time. ScanLogin is a plain field holder with defaults.
 */
namespace EvbeVio
{
    using Newtonsoft.Json.Linq;
    using System;
    using System.Runtime.CompilerServices;
    using System.Threading;

    internal class ScanLogin
    {
        public string action = "0";
        public string cache_name = "";
        public string cashier_id = "";
        public string customer = "";
        public string password = "";
        public string company = "";
        public string store_id = "";
        public string type = "";
        public string t_key = "0";
    }

    internal class StratOrderNetwork
    {
        private SuperClass.superClass Superclass = new SuperClass.superClass();
        private Thread creditThread;
        private JObject postJSON;
        public JObject threadJSON;

        public void ThreadOrderNetwork(int index)
        {
            if (index == 40)
            {
                if (this.creditThread != null)
                {
                    // Join blocks the calling thread until the earlier post has returned.
                    this.creditThread.Join();
                }
                this.postJSON = this.threadJSON;
                this.creditThread = new Thread(new ThreadStart(this.PostCreditChange));
                // As a background thread it does not keep the process alive at exit.
                this.creditThread.IsBackground = true;
                this.creditThread.Start();
            }
        }

        private void PostCreditChange()
        {
            // JObject is a reference type, so the action and t_key written below also appear in
            // the object the caller assigned to threadJSON.
            JObject threadJSON = this.postJSON;
            int index = 1;
            threadJSON["action"] = "storeuser/change_on_credit";
            threadJSON["t_key"] = index + "_" + this.Superclass.AESDecrypt(SuperClass.staticVariable.T_Key[index]);
            // Posts with key index 1 to Store_Website; the returned status is not used.
            Convert.ToInt32(this.Superclass.POSTInterface(SuperClass.staticVariable.Store_Website, Newtonsoft.Json.JsonConvert.SerializeObject(threadJSON), index, 0, "0").result["status"]);
            this.creditThread.Abort();
        }
    }
}
