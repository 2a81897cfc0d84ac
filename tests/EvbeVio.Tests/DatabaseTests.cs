/*
 * Tests the program's MySQL helpers and its log of refused network calls against a live database.
 * Each test gets its superClass from Connected, which the other test classes also use. Rows are
 * keyed by fresh GUID-derived values, so reruns against the same database find only their own
 * rows. Some tests set static keys in staticVariable before calling, and those values stay set for
 * later tests.
 */
using System;
using System.Data;
using System.Globalization;
using System.Threading;
using SuperClass;
using Xunit;

namespace EvbeVio.Tests
{
    /// <summary>Runs against the MariaDB that .ci/run starts, with the shipped schema loaded.</summary>
    public class DatabaseTests
    {
        /// <summary>
        /// Calls CheckMySql, then pauses one second before any caller reads
        /// staticVariable.CheckMySQL or runs a query.
        /// </summary>
        internal static superClass Connected()
        {
            var sc = new superClass();
            sc.CheckMySql();
            Thread.Sleep(1000);
            return sc;
        }

        [Fact]
        public void CheckMySqlFindsTheDatabaseAndHelpersWriteAndRead()
        {
            superClass sc = Connected();
            Assert.True(staticVariable.CheckMySQL);
            // "T" plus 12 hex characters makes a 13-character barcode, unique per run, so the
            // update and select match only this row.
            string barcode = "T" + Guid.NewGuid().ToString("N").Substring(0, 12);
            FeedBack<int> inserted = sc.InsertMySQL("INSERT INTO `cashier_goods` (`barcode`,`num`) VALUES ('" + barcode + "', 5)");
            Assert.True(inserted.status);
            FeedBack<int> updated = sc.UpdateMySQL("UPDATE `cashier_goods` SET `num`=`num`+2 WHERE `barcode`='" + barcode + "'");
            // One row matches the barcode, so result is expected to be 1.
            Assert.Equal(1, updated.result);
            FeedBack<DataTable> row = sc.SelectMySQL("SELECT `num` FROM `cashier_goods` WHERE `barcode`='" + barcode + "'");
            Assert.True(row.status);
            // The stored 5 plus the update's 2 is read back as "7".
            Assert.Equal("7", row.result.Rows[0]["num"].ToString());
            FeedBack<DataTable> none = sc.SelectMySQL("SELECT `num` FROM `cashier_goods` WHERE `barcode`='none'");
            // A query that matches no row is expected to give status false, not an empty table
            // with status true.
            Assert.False(none.status);
        }

        [Fact]
        public void CallRefusedByTheKeyCheckIsLoggedInTheDatabase()
        {
            // Fixes the culture before the call so the outcome does not depend on the host
            // machine's culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("zh-CN");
            superClass sc = Connected();
            staticVariable.POSTKey = "not-licensed";
            // The fresh t_key makes the content unique, so the SELECT on content finds only this
            // call's logged row.
            string content = "{\"action\":\"transactions/add_transaction_records\",\"t_key\":\"" + Guid.NewGuid().ToString("N") + "\"}";
            FeedBack<Newtonsoft.Json.Linq.JObject> reply = sc.POSTInterfaceTop("store.example", content, 5);
            Assert.Equal(6008, reply.code);
            FeedBack<DataTable> logged = sc.SelectMySQL("SELECT `process`,`ip` FROM `cashier_net_error` WHERE `content`='" + content + "'");
            Assert.True(logged.status);
            // The logged process is expected to be "5", the third argument passed at the call
            // above.
            Assert.Equal("5", logged.result.Rows[0]["process"].ToString());
        }

        [Fact]
        public void SavedErrorOfAnyProcessIsSentAgain()
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo("zh-CN");
            superClass sc = Connected();
            staticVariable.POSTKey = "not-licensed";
            staticVariable.DecryptKey = "not-licensed";
            // T_Key is an array of 17 null entries.
            staticVariable.T_Key = new string[17];
            string marker = Guid.NewGuid().ToString("N");
            // A saved error with process 4 and services 0, whose content carries the marker so it
            // can be found again.
            sc.InsertMySQL("INSERT INTO `cashier_net_error` (`datatime`,`process`,`ip`,`content`,`services`) VALUES (NOW(),4,'store.example','{\"action\":\"transactions/add_transaction_records\",\"m\":\"" + marker + "\"}',0)");
            sc.UploadError();
            FeedBack<DataTable> again = sc.SelectMySQL("SELECT `process` FROM `cashier_net_error` WHERE `content` LIKE '%" + marker + "%'");
            Assert.True(again.status);
            // After UploadError, the row holding the marker is expected to have process 13 instead
            // of 4.
            Assert.Equal("13", again.result.Rows[0]["process"].ToString());
        }
    }
}
