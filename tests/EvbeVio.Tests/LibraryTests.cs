/*
 * Tests the server route table, saving and loading of settings, the user-info file and the
 * handling of POST replies. The POST test runs against a TestServer that returns two fixed JSON
 * replies in order. Settings and user info are written to real folders under local application
 * data and the temp directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SuperClass;
using SuperClass.Route;
using SuperClass.SetupSystem;
using Xunit;

namespace EvbeVio.Tests
{
    public class RouteTests
    {
        [Fact]
        public void FirstLookupWritesDefaultsAndUnknownIdThrows()
        {
            // Ids 1000 and 1005 are expected to resolve to the default route URLs.
            Assert.Equal("store.example", RouteOperator.GetServerRouteByid("1000").url);
            Assert.Equal("file.example", RouteOperator.GetServerRouteByid("1005").url);
            // An id that is not in the table throws a plain Exception.
            Assert.Throws<Exception>(() => RouteOperator.GetServerRouteByid("9999"));
        }
    }

    public class SettingsTests
    {
        [Fact]
        public void SavedSettingComesBackOnLoad()
        {
            // Creates the SuperCashier folder under local application data before the settings are
            // loaded or saved.
            Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SuperCashier"));
            // The sequence is: load with 2, change the password, save with 1, drop the object,
            // then load with 2 again. The change must survive the reload.
            setupSystem.SetSystem(2);
            setupSystem.setupsystem.lock_password = "changed";
            setupSystem.SetSystem(1);
            setupSystem.setupsystem = null;
            setupSystem.SetSystem(2);
            Assert.Equal("changed", setupSystem.setupsystem.lock_password);
        }

        [Fact]
        public void UserInfoRoundTripsAndMissingFileThrows()
        {
            // A path inside a new GUID-named folder that does not exist yet; SetUserInfo is
            // expected to write there.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "UserData.dat");
            Assert.True(new UserInfo().SetUserInfo(new UserInfo { user = "cashier1", pass = "pw", auto_login = true }, path));
            // The file must not contain the password as the quoted plain string "pw".
            Assert.DoesNotContain("\"pw\"", File.ReadAllText(path));
            UserInfo back = UserInfo.GetUserInfo(path);
            Assert.Equal("cashier1", back.user);
            Assert.True(back.auto_login);
            Assert.Throws<FileNotFoundException>(() => UserInfo.GetUserInfo(path + ".missing"));
        }
    }

    public class PostTests
    {
        [Fact]
        public void StatusOneIsSuccessAndOtherwiseCodeAndMessage()
        {
            // The first reply answers the first request, and the second reply answers the second
            // and any later request.
            using (var server = new TestServer("{\"status\":1,\"data\":\"ok\"}", "{\"status\":0,\"code\":4004,\"message\":\"缺少token\"}"))
            {
                var form = new Dictionary<string, string> { { "mobile", "13800000000" } };
                FeedBack<Newtonsoft.Json.Linq.JObject> ok = new superClass().POST(server.Url + "loanapp/check_mobile_onlys", form);
                Assert.True(ok.status);
                // A reply with status 1 is expected to give status true and code 6001.
                Assert.Equal(6001, ok.code);
                // The form is sent as key=value pairs in the request body.
                Assert.Contains("mobile=13800000000", server.LastBody);
                FeedBack<Newtonsoft.Json.Linq.JObject> fail = new superClass().POST(server.Url + "loanapp/check_code", form);
                Assert.False(fail.status);
                // A failure reply's own code and message are expected to pass through unchanged.
                Assert.Equal(4004, fail.code);
                Assert.Equal("缺少token", fail.message);
            }
        }
    }
}
