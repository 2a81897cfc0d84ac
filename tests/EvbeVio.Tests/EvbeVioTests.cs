/*
 * Tests shared lookups and the cashier's services: error-code messages, the district file,
 * pay-type names, transaction writes, Service1 calls, WeChat refunds and printed receipts. Tests
 * that need the database get their connection from DatabaseTests.Connected. Several tests set
 * static state (staticVariable, setupsystem, GlovalVariable, BuyVipInfo) before acting and then
 * assert on static state, so a value set in one test can still be present in another. Printed
 * output is captured through ReceiptPrinter and compared as text.
 */
using System;
using System.Data;
using System.Linq;
using SuperClass;
using Xunit;

namespace EvbeVio.Tests
{
    public class SharedTypesTests
    {
        [Fact]
        public void ErrorCodeGivesTheMessageOfAKnownCodeAndEchoesAnUnknownOne()
        {
            // A known code maps to its message text.
            Assert.Equal("接口返回错误", ErrorCode.errorMessage("ACQ.SYSTEM_ERROR").Sub_msg);
            // An unknown code is expected to come back unchanged in both Sub_code and Sub_msg.
            Sub_Code unknown = ErrorCode.errorMessage("NO_SUCH_CODE");
            Assert.Equal("NO_SUCH_CODE", unknown.Sub_code);
            Assert.Equal("NO_SUCH_CODE", unknown.Sub_msg);
            Assert.Equal("订单信息中包含违禁词", ErrorCode.errorMessage("ACQ.EXIST_FORBIDDEN_WORD").Sub_msg);
            // The trailing space is part of the expected Solution text.
            Assert.Equal("请使用UTF-8编码格式 ", ErrorCode.errorMessage("NOT_UTF8").Solution);
        }

        [Fact]
        public void DistrictsOfTheShippedFileHangUnderTheirProvinces()
        {
            // Loads the district file into the static province, city and district lists. The
            // assertions that follow check every city's parent_id against a province's region_id,
            // and every district's parent_id against a city's region_id.
            new GetDistrict().get_district();
            Assert.True(GetDistrict.province_num > 0 && GetDistrict.city_num > 0 && GetDistrict.district_num > 0);
            Assert.All(GetDistrict.city_list, c => Assert.Contains(GetDistrict.province_list, p => p.region_id == c.parent_id));
            Assert.All(GetDistrict.district_list, d => Assert.Contains(GetDistrict.city_list, c => c.region_id == d.parent_id));
        }

        [Fact]
        public void PagesRecordThePayTypeCodesTheReportNames()
        {
            // Each page key goes through GetPay_Type and then GetPayType. The result must be the
            // name the report shows: "applepay" gives "ApplePay".
            Assert.Equal("ApplePay", PublicEvevt.GetPayType(PublicEvevt.GetPay_Type("applepay")));
            Assert.Equal("京东钱包", PublicEvevt.GetPayType(PublicEvevt.GetPay_Type("jingdong")));
            Assert.Equal("银行卡", PublicEvevt.GetPayType(PublicEvevt.GetPay_Type("bank")));
        }
    }

    public class TransactionRecordTests
    {
        [Fact]
        public void PaidTransactionIsWrittenAsOneRowAndNothingWithoutTheDatabase()
        {
            superClass sc = DatabaseTests.Connected();
            string order = "T" + Guid.NewGuid().ToString("N").Substring(0, 16);
            // out_trade_no is also set on the transaction. The write must still succeed and
            // produce exactly one row.
            var transaction = new Transaction
            {
                order_sn = order,
                pay_money = 12.5m,
                pay_type = PublicEvevt.GetPay_Type("alipay"),
                pay_status = PublicEvevt.GetPay_Status("alipay"),
                store_name = "测试店",
                trade_type = "0",
                time_end = PublicEvevt.GetTimeStamp(),
                out_trade_no = "not a column",
            };
            FeedBack<int> written = sc.InsertTransctionBase<cashier_transaction_records>(transaction);
            Assert.True(written.status);
            DataTable rows = sc.SelectMySQL("SELECT * FROM `cashier_transaction_records` WHERE `order_sn`='" + order + "'").result;
            Assert.Equal(1, rows.Rows.Count);
            Assert.Equal(12.5m, Convert.ToDecimal(rows.Rows[0]["pay_money"]));
            Assert.Equal("测试店", rows.Rows[0]["store_name"].ToString());
            Assert.Equal("0", rows.Rows[0]["trade_type"].ToString());
            // GetPay_Status("alipay") is expected to be stored as "1".
            Assert.Equal("1", rows.Rows[0]["pay_status"].ToString());

            // Clearing the flag makes the helper act as if there were no database. The finally
            // block restores it, so later tests see true even if the assertion fails.
            staticVariable.CheckMySQL = false;
            try
            {
                FeedBack<int> refused = sc.InsertTransctionBase<cashier_transaction_records>(transaction);
                // 6004 is the code expected when no database is available.
                Assert.Equal(6004, refused.code);
            }
            finally
            {
                staticVariable.CheckMySQL = true;
            }
            // The refused write added nothing, so the order still has one row.
            Assert.Equal(1, sc.SelectMySQL("SELECT * FROM `cashier_transaction_records` WHERE `order_sn`='" + order + "'").result.Rows.Count);
        }
    }
}

namespace EvbeVio.Tests
{
    public class ServiceTests
    {
        [Fact]
        public void OutOrderOfAnUnknownOrderAnswersEmptyAndChangesNothing()
        {
            superClass sc = DatabaseTests.Connected();
            // A sentinel value that shows whether OutOrder touched the VIP card.
            BuyVipInfo.VIP_Card = "unchanged";
            // Row count taken before the call, so the count after it can show that no transaction
            // was written.
            string before = sc.SelectMySQL("SELECT COUNT(*) FROM `cashier_transaction_records`").result.Rows[0][0].ToString();
            // An order number that matches nothing is expected to give an empty string.
            Assert.Equal("", new Service1().OutOrder("{\"order_sn\":\"" + Guid.NewGuid().ToString("N") + "\"}"));
            Assert.Equal("unchanged", BuyVipInfo.VIP_Card);
            Assert.Equal(before, sc.SelectMySQL("SELECT COUNT(*) FROM `cashier_transaction_records`").result.Rows[0][0].ToString());
        }

        [Fact]
        public void InitServiceAnswersTheStoreOfTheLicence()
        {
            // The licence fields that InitService is expected to echo as store, cashier and
            // storename.
            staticVariable.license.store = "S001";
            staticVariable.license.cashier = "10001M1";
            staticVariable.license.store_name = "测试店";
            var info = Newtonsoft.Json.Linq.JObject.Parse(new Service1().InitService());
            Assert.Equal("S001", info["store"].ToString());
            Assert.Equal("10001M1", info["cashier"].ToString());
            Assert.Equal("测试店", info["storename"].ToString());
        }

        [Fact]
        public void MemberLoginWithoutNetworkFindsTheLocalMember()
        {
            superClass sc = DatabaseTests.Connected();
            // Precondition: no network in the test environment. This puts MemberLogin on its local
            // path.
            Assert.False(sc.SearchNetworkConnections(1));
            // Ticks has 18 digits today, so Substring(8) keeps 10 of them and the card is 14
            // characters long.
            string card = "8888" + DateTime.Now.Ticks.ToString().Substring(8);
            // The second member's card starts with the first's. The login must still return the
            // exact card as result[0] and leave the other member in place.
            PublicEvevt.pInsertTransctionBase(new System.Collections.Generic.List<cashier_users>
            {
                new cashier_users { vip_card = card, name = "张三", mobile_phone = "13800000001" },
                new cashier_users { vip_card = card + "1", name = "李四", mobile_phone = "13800000002" },
            });
            var reply = Newtonsoft.Json.Linq.JObject.Parse(new Service1().MemberLogin("{\"customer\":\"" + card + "\",\"password\":\"x\"}"));
            // "0" in networks marks a reply built without the network.
            Assert.Equal("0", reply["networks"].ToString());
            Assert.Equal(card, reply["result"][0]["vip_card"].ToString());
            Assert.Equal("李四", sc.SelectMySQL("SELECT `name` FROM `cashier_users` WHERE `vip_card`='" + card + "1'").result.Rows[0][0].ToString());
            // Login stores the card in GlovalVariable, and MemberLogout is expected to set it back
            // to null.
            Assert.Equal(card, GlovalVariable.vip_card);
            new Service1().MemberLogout("{}");
            Assert.Null(GlovalVariable.vip_card);
        }
    }

    public class RefundAndReceiptTests
    {
        [Fact]
        public void WeixinRefundTakesTheSavedMerchantAndFailsWithoutItsCertificate()
        {
            // Saved merchant settings that the refund is expected to copy into WxPayConfig before
            // it calls.
            SuperClass.SetupSystem.setupSystem.setupsystem.weixin_appid = "wxA";
            SuperClass.SetupSystem.setupSystem.setupsystem.weixin_mchid = "123";
            FeedBack<Newtonsoft.Json.Linq.JObject> refund = Refundment.Wxrefund("tx1", "", "12.50", "12.50");
            Assert.Equal("wxA", WxPayApi.WxPayConfig.APPID);
            Assert.Equal("123", WxPayApi.WxPayConfig.MCHID);
            // No merchant certificate is configured, so the refund is expected to fail with the
            // message "退款失败".
            Assert.False(refund.status);
            Assert.Equal("退款失败", refund.message);
        }

        [Fact]
        public void WeixinSlipReachesThePrinterWithItsAmountAndTransaction()
        {
            // The slip is printed inside Printed, which captures the job that reaches the printer
            // port.
            string printed = ReceiptPrinter.Printed(() => new PrintPay(new CallbackInfo
            {
                type = "weixin_se",
                order_sn = "O1",
                out_trade_no = "20261218123456",
                transaction_id = "4200000001",
                cash_fee = 12.5m,
                bank_type = "CFT",
                appid = "wx1",
            }));
            // cash_fee 12.5 is expected to appear with two decimals as "12.50".
            Assert.Contains("12.50", printed);
            Assert.Contains("4200000001", printed);
        }

        [Fact]
        public void OrderReceiptListsTheBankCardPayment()
        {
            superClass sc = DatabaseTests.Connected();
            string order = "R" + Guid.NewGuid().ToString("N").Substring(0, 12);
            // A bare order row with count_id 7, so the order_sn receipt has an order to print.
            sc.InsertMySQL("INSERT INTO `cashier_orders` (`order_sn`,`count_id`) VALUES ('" + order + "', 7)");
            // printer1 names the "receipt" queue, which sends its jobs to the port ReceiptPrinter
            // listens on.
            SuperClass.SetupSystem.setupSystem.setupsystem.printer1 = new SuperClass.SetupSystem.Printers { printName = "receipt", amount = "1" };
            // Cleared first, so the bank payment is the only entry on the receipt.
            GlovalVariable.BuyPay.transaction_list.Clear();
            GlovalVariable.BuyPay.transaction_list.Add(new BuyMoneyList { typename = "bank", money = 30m, out_trade_no = "BANK0001" });
            string printed = ReceiptPrinter.Printed(() => new PrintPay(new CallbackInfo { type = "order_sn", order_sn = order }));
            Assert.Contains(order, printed);
            Assert.Contains("30.00", printed);
            Assert.Contains("BANK0001", printed);
        }
    }
}
