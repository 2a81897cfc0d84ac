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
            Assert.Equal("接口返回错误", ErrorCode.errorMessage("ACQ.SYSTEM_ERROR").Sub_msg);
            Sub_Code unknown = ErrorCode.errorMessage("NO_SUCH_CODE");
            Assert.Equal("NO_SUCH_CODE", unknown.Sub_code);
            Assert.Equal("NO_SUCH_CODE", unknown.Sub_msg);
        }

        [Fact]
        public void DistrictsOfTheShippedFileHangUnderTheirProvinces()
        {
            new GetDistrict().get_district();
            Assert.True(GetDistrict.province_num > 0 && GetDistrict.city_num > 0 && GetDistrict.district_num > 0);
            Assert.All(GetDistrict.city_list, c => Assert.Contains(GetDistrict.province_list, p => p.region_id == c.parent_id));
            Assert.All(GetDistrict.district_list, d => Assert.Contains(GetDistrict.city_list, c => c.region_id == d.parent_id));
        }
    }

    public class TransactionRecordTests
    {
        [Fact]
        public void PaidTransactionIsWrittenAsOneRowAndNothingWithoutTheDatabase()
        {
            superClass sc = DatabaseTests.Connected();
            string order = "T" + Guid.NewGuid().ToString("N").Substring(0, 16);
            var transaction = new Transaction
            {
                order_sn = order,
                pay_money = 12.5m,
                pay_type = PublicEvevt.GetPay_Type("alipay"),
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

            staticVariable.CheckMySQL = false;
            try
            {
                FeedBack<int> refused = sc.InsertTransctionBase<cashier_transaction_records>(transaction);
                Assert.Equal(6004, refused.code);
            }
            finally
            {
                staticVariable.CheckMySQL = true;
            }
            Assert.Equal(1, sc.SelectMySQL("SELECT * FROM `cashier_transaction_records` WHERE `order_sn`='" + order + "'").result.Rows.Count);
        }
    }
}
