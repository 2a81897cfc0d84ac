/*
 * Translates an error code from a payment gateway response into a Sub_Code holding the code, a
 * short Chinese message, the cause and a suggested remedy. A single string switch does all the
 * work, with its cases grouped as ACQ. trade errors from Alipay, aop., isp. and isv. platform
 * errors, the codes under the wxpay heading, and one printer-offline string. Each call builds and
 * returns a new object and keeps no state. Any code that is not listed falls to a default that
 * echoes the code itself as the message.
 */
namespace EvbeVio
{
    /// <summary>
    /// 处理错误信息的类
    /// </summary>
    internal static class ErrorCode
    {
        /// <summary>
        /// Matching is exact and case-sensitive because a C# string switch compares ordinally, so
        /// acq.system_error or a code with a trailing space goes to default. A null code also
        /// reaches default, which then leaves both Sub_code and Sub_msg null.
        /// </summary>
        internal static Sub_Code errorMessage(string Sub_Code)
        {
            Sub_Code errorCode = new Sub_Code();
            // The input is stored before the switch so every result, known or unknown, still
            // carries the original code.
            errorCode.Sub_code = Sub_Code;

            // Every branch sets Sub_msg, Error_result and Solution, so a caller can display all
            // three; only a null code leaves any of them null.
            switch (Sub_Code)
            {
                // The remedy for ACQ.SYSTEM_ERROR is to query the order and act on its state
                // rather than resubmit, because the cause is given as a system timeout.
                case "ACQ.SYSTEM_ERROR"://系统错误
                    errorCode.Sub_msg = "接口返回错误";
                    errorCode.Error_result = "系统超时";
                    errorCode.Solution = "请立即调用查询订单 API,查询当前订单的状态，并根据订单状态决定下一步的操作";
                    break;
                case "ACQ.INVALID_PARAMETER"://参数无效
                    errorCode.Sub_msg = "参数无效";
                    errorCode.Error_result = "请求参数未按指引进行 编写";
                    errorCode.Solution = "检查请求参数，修改后重新发起请求";
                    break;
                // Access refusal is blamed on an unsigned or expired barcode payment contract, and
                // the remedy is to contact Alipay staff to sign.
                case "ACQ.ACCESS_FORBIDDEN"://无权限使用支付接口
                    errorCode.Sub_msg = "无权限使用接口";
                    errorCode.Error_result = "未签约条码支付或者合同已到期";
                    errorCode.Solution = "联系支付宝小二签约条码支付";
                    break;
                case "ACQ.EXIST_FORBIDDEN_WORD"://订单信息中包含违禁词
                    errorCode.Sub_msg = "订单信息中包含违禁词";
                    errorCode.Error_result = "订单信息中(标题，商品名称，描述等)包含了违禁词";
                    errorCode.Solution = "修改订单信息后，重新发起请求";
                    break;
                case "ACQ.TOTAL_FEE_EXCEED":
                    errorCode.Sub_msg = "订单总金额超过限额";
                    errorCode.Error_result = "输入的订单总金额超过 限额";
                    errorCode.Solution = "修改订单金额再发起请求";
                    break;
                case "ACQ.PARTNER_ERROR": //应用 APP_ID 填写错误
                    errorCode.Sub_msg = "应用 APP_ID 填写错误";
                    errorCode.Error_result = "应用 APP_ID 填写错误或者对应的 APP_ID 状态无效";
                    errorCode.Solution = "联系支付宝小二，确认 APP_ID 的状态";
                    break;
                // CONTEXT_INCONSISTENT, TRADE_HAS_CLOSE and TRADE_BUYER_NOT_MATCH all describe a
                // merchant order number that already exists, and all three give the same remedy of
                // retrying with a new order number.
                case "ACQ.CONTEXT_INCONSISTENT": //交易信息被篡改
                    errorCode.Sub_msg = "交易信息被篡改";
                    errorCode.Error_result = "该笔交易已存在，但是 交易信息匹配不上";
                    errorCode.Solution = "更换商家订单号后，重新发起请求";
                    break;
                case "ACQ.TRADE_HAS_CLOSE": //交易已经关闭
                    errorCode.Sub_msg = "交易已经关闭";
                    errorCode.Error_result = "该笔交易已存在，并且 该交易已经关闭";
                    errorCode.Solution = "更换商家订单号后，重新发起请求";
                    break;
                // TRADE_HAS_SUCCESS has a two-way remedy: if the existing trade belongs to the
                // current buyer it is treated as paid, otherwise the order number is changed and
                // the request sent again.
                case "ACQ.TRADE_HAS_SUCCESS": //交易已经被支付
                    errorCode.Sub_msg = "交易已被支付";
                    errorCode.Error_result = "该笔交易已存在，并且 已经支付成功";
                    errorCode.Solution = "确认该笔交易信息是否为当前买家的，如果是则认为交易付款成功，如果不是则更换商家订单号后，重新发起请求";
                    break;
                case "ACQ.BUYER_SELLER_EQUAL": //买卖家不能相同
                    errorCode.Sub_msg = "买卖家不能相同";
                    errorCode.Error_result = "交易的买卖家为同一个人";
                    errorCode.Solution = "更换买家重新付款";
                    break;
                case "ACQ.TRADE_BUYER_NOT_MATCH": //交易买家不匹配
                    errorCode.Sub_msg = "交易买家不匹配";
                    errorCode.Error_result = "该笔交易已存在，但是交易不属于当前付款的买家";
                    errorCode.Solution = "更换商家订单号后，重新发起请求";
                    break;
                case "ACQ.BUYER_ENABLE_STATUS_FORBID": //买家状态非法
                    errorCode.Sub_msg = "买家状态非法";
                    errorCode.Error_result = "买家的状态不合法，不能进行交易";
                    errorCode.Solution = "用户联系支付宝小二，确认买家状态为什么非法";
                    break;
                // The daily and monthly buyer limits, like the equal buyer and seller case, are
                // solved on the buyer's side by switching buyer, account or payment method.
                case "ACQ.BUYER_PAYMENT_AMOUNT_DAY_LIMIT_ERROR": //买家付款日限额超限
                    errorCode.Sub_msg = "买家付款日限额超限";
                    errorCode.Error_result = "当前买家(用户)当日支付宝付款额度已用完";
                    errorCode.Solution = "更换买家进行支付";
                    break;
                // BEYOND_PAY_RESTRICTION and BEYOND_PER_RECEIPT_RESTRICTION repeat their message
                // as the cause and share the remedy of asking Alipay to raise the limit.
                case "ACQ.BEYOND_PAY_RESTRICTION": //商户收款额度超限
                    errorCode.Sub_msg = "商户收款额度超限";
                    errorCode.Error_result = "商户收款额度超限";
                    errorCode.Solution = "联系支付宝小二提高限额";
                    break;
                case "ACQ.BEYOND_PER_RECEIPT_RESTRICTION": //商户收款金额超过月限额
                    errorCode.Sub_msg = "商户收款金额超过月限额";
                    errorCode.Error_result = "商户收款金额超过月限额";
                    errorCode.Solution = "联系支付宝小二提高限额";
                    break;
                case "ACQ.BUYER_PAYMENT_AMOUNT_MONTH_LIMIT_ERROR": //买家付款月额度超限
                    errorCode.Sub_msg = "买家付款月额度超限";
                    errorCode.Error_result = "买家本月付款额度已超限";
                    errorCode.Solution = "让买家更换账号后，重新付款或者更换其它付款方式";
                    break;
                // A frozen merchant account uses the same text as message and cause; only the
                // remedy, unfreezing through Alipay, differs.
                case "ACQ.SELLER_BEEN_BLOCKED": //商家账号被冻结
                    errorCode.Sub_msg = "商家账号被冻结";
                    errorCode.Error_result = "商家账号被冻结";
                    errorCode.Solution = "联系支付宝小二，解冻账号";
                    break;
                // Certification failure is a buyer-side problem, so the remedy sends the user to
                // Alipay and to another payment method.
                case "ACQ.ERROR_BUYER_CERTIFY_LEVEL_LIMIT": //买家未通过人行认证
                    errorCode.Sub_msg = "买家未通过人行认证";
                    errorCode.Error_result = "当前买家(用户)未通 过人行认证";
                    errorCode.Solution = "让用户联系支付宝小二并更 换其它付款方式";
                    break;
                //aop接口返回错误
                case "aop.unsupport-operation":
                    errorCode.Sub_msg = "不支持的操作";
                    errorCode.Error_result = "支付宝服务器当前不可用";
                    errorCode.Solution = "支付宝服务器出现故障";
                    break;
                case "aop.unknow-error":
                    errorCode.Sub_msg = "系统繁忙";
                    errorCode.Error_result = "支付宝服务器当前不可用";
                    errorCode.Solution = "支付宝服务器出现故障";
                    break;
                case "isp.unknow-error":
                    errorCode.Sub_msg = "系统繁忙";
                    errorCode.Error_result = "支付宝服务器当前不可用";
                    errorCode.Solution = "支付宝服务器出现故障";
                    break;
                // Both token errors share the cause of insufficient token permission and the same
                // remedy text.
                case "aop.invalid-auth-token":
                    errorCode.Sub_msg = "无效的访问令牌";
                    errorCode.Error_result = "令牌权限不足";
                    errorCode.Solution = "未开户";
                    break;
                case "aop.auth-token-time-out":
                    errorCode.Sub_msg = "访问令牌已过期";
                    errorCode.Error_result = "令牌权限不足";
                    errorCode.Solution = "未开户";
                    break;
                // The missing-parameter group gives every code the same required-parameter cause;
                // Solution repeats Sub_msg, first as a duplicated literal and from
                // isv.missing-signature-type onward by copying the field.
                case "isv.missing-method":
                    errorCode.Sub_msg = "缺少方法名参数";
                    errorCode.Error_result = "缺少必需的参数";
                    errorCode.Solution = "缺少方法名参数";
                    break;
                case "isv.missing-platform":
                    errorCode.Sub_msg = "缺少平台来源名参数";
                    errorCode.Error_result = "缺少必需的参数";
                    errorCode.Solution = "缺少平台来源名参数";
                    break;
                case "isv.missing-signature":
                    errorCode.Sub_msg = "缺少签名参数";
                    errorCode.Error_result = "缺少必需的参数";
                    errorCode.Solution = "缺少签名参数";
                    break;
                case "isv.missing-app-access-token":
                    errorCode.Sub_msg = "缺少应用访问令牌";
                    errorCode.Error_result = "缺少必需的参数";
                    errorCode.Solution = "缺少应用访问令牌";
                    break;
                case "isv.missing-signature-type":
                    errorCode.Sub_msg = "缺少签名类型参数";
                    errorCode.Error_result = "缺少必需的参数";
                    // Copying Sub_msg keeps the two fields equal, and it depends on Sub_msg being
                    // assigned first within the case.
                    errorCode.Solution = errorCode.Sub_msg;
                    break;
                case "isv.missing-signature-key":
                    errorCode.Sub_msg = "缺少签名配置";
                    errorCode.Error_result = "缺少必需的参数";
                    errorCode.Solution = errorCode.Sub_msg;
                    break;
                case "isv.missing-session":
                    errorCode.Sub_msg = "缺少SessionKey参数";
                    errorCode.Error_result = "缺少必需的参数";
                    errorCode.Solution = errorCode.Sub_msg;
                    break;
                case "isv.missing-app-id":
                    errorCode.Sub_msg = "缺少AppID参数";
                    errorCode.Error_result = "缺少必需的参数";
                    errorCode.Solution = errorCode.Sub_msg;
                    break;
                case "isv.missing-timestamp":
                    errorCode.Sub_msg = "缺少时间戳参数";
                    errorCode.Error_result = "缺少必需的参数";
                    errorCode.Solution = errorCode.Sub_msg;
                    break;
                case "isv.missing-version":
                    errorCode.Sub_msg = "缺少版本参数";
                    errorCode.Error_result = "缺少必需的参数";
                    errorCode.Solution = errorCode.Sub_msg;
                    break;
                // This is the one missing-parameter message that names a condition: merchant-type
                // applications must pass app_uid.
                case "isv.missing-app-uid":
                    errorCode.Sub_msg = "商户类应用需传入app_uid参数";
                    errorCode.Error_result = "缺少必需的参数";
                    errorCode.Solution = errorCode.Sub_msg;
                    break;
                // Unlike its neighbours, insufficient ISV permission gets a specific remedy, an
                // unsigned face-to-face payment product, although its cause is still the
                // missing-parameter text.
                case "isv.insufficient-isv-permissions":
                    errorCode.Sub_msg = "ISV权限不足";
                    errorCode.Error_result = "缺少必需的参数";
                    errorCode.Solution = "没有签约当面付款产品";
                    break;
                case "isv.insufficient-user-permissions":
                    errorCode.Sub_msg = "用户权限不足";
                    errorCode.Error_result = "缺少必需的参数";
                    errorCode.Solution = errorCode.Sub_msg;
                    break;
                // The two call-limit codes, per application and per API, share one cause, and
                // their messages count call frequency as well as call count.
                case "isv.app-call-limited":
                    errorCode.Sub_msg = "应用调用次数超限，包含调用频率超限";
                    errorCode.Error_result = "呼叫限制";
                    errorCode.Solution = errorCode.Sub_msg;
                    break;
                case "isv.method-call-limited":
                    errorCode.Sub_msg = "API调用次数超限，包含调用频率超限";
                    errorCode.Error_result = "呼叫限制";
                    errorCode.Solution = errorCode.Sub_msg;
                    break;
                // Three codes share the insufficient-conditions cause: expired content, an invalid
                // subscription and an unsuitable application state.
                case "isv.access-data-time-out":
                    errorCode.Sub_msg = "访问的内容已过期";
                    errorCode.Error_result = "条件不足";
                    errorCode.Solution = errorCode.Sub_msg;
                    break;
                case "isv.invalid-subscribe-relations":
                    errorCode.Sub_msg = "无效的订购关系";
                    errorCode.Error_result = "条件不足";
                    errorCode.Solution = errorCode.Sub_msg;
                    break;
                case "isv.invalid-app-state":
                    errorCode.Sub_msg = "应用状态不满足条件";
                    errorCode.Error_result = "条件不足";
                    errorCode.Solution = errorCode.Sub_msg;
                    break;
                // The invalid-parameter group runs down to isv.invalid-partnerid; all of its codes
                // set the same cause and make Solution equal Sub_msg, so the message alone tells
                // them apart.
                case "isv.invalid-parameter":
                    errorCode.Sub_msg = "参数无效，格式不对、非法值、越界等";
                    errorCode.Error_result = "无效的参数";
                    errorCode.Solution = errorCode.Sub_msg;
                    break;
                case "isv.upload-fail":
                    errorCode.Sub_msg = "文件上传失败";
                    errorCode.Error_result = "无效的参数";
                    errorCode.Solution = errorCode.Sub_msg;
                    break;
                case "isv.invalid-file-extension":
                    errorCode.Sub_msg = "文件扩展名无效";
                    errorCode.Error_result = "无效的参数";
                    errorCode.Solution = errorCode.Sub_msg;
                    break;
                case "isv.invalid-file-size":
                    errorCode.Sub_msg = "文件大小无效";
                    errorCode.Error_result = "无效的参数";
                    errorCode.Solution = errorCode.Sub_msg;
                    break;
                case "isv.invalid-platform":
                    errorCode.Sub_msg = "无效的平台来源";
                    errorCode.Error_result = "无效的参数";
                    errorCode.Solution = errorCode.Sub_msg;
                    break;
                case "isv.invalid-method":
                    errorCode.Sub_msg = "不存在的方法名";
                    errorCode.Error_result = "无效的参数";
                    errorCode.Solution = errorCode.Sub_msg;
                    break;
                case "isv.invalid-format":
                    errorCode.Sub_msg = "无效数据格式";
                    errorCode.Error_result = "无效的参数";
                    errorCode.Solution = errorCode.Sub_msg;
                    break;
                case "isv.invalid-signature-type":
                    errorCode.Sub_msg = "无效签名类型";
                    errorCode.Error_result = "无效的参数";
                    errorCode.Solution = errorCode.Sub_msg;
                    break;
                case "isv.invalid-signature":
                    errorCode.Sub_msg = "无效签名";
                    errorCode.Error_result = "无效的参数";
                    errorCode.Solution = errorCode.Sub_msg;
                    break;
                case "isv.invalid-app-id":
                    errorCode.Sub_msg = "无效的AppID参数";
                    errorCode.Error_result = "无效的参数";
                    errorCode.Solution = errorCode.Sub_msg;
                    break;
                case "isv.invalid-timestamp":
                    errorCode.Sub_msg = "非法的时间戳参数";
                    errorCode.Error_result = "无效的参数";
                    errorCode.Solution = errorCode.Sub_msg;
                    break;
                case "isv.invalid-version":
                    errorCode.Sub_msg = "非法的版本参数";
                    errorCode.Error_result = "无效的参数";
                    errorCode.Solution = errorCode.Sub_msg;
                    break;
                case "isv.unsupported-version":
                    errorCode.Sub_msg = "不支持的版本号";
                    errorCode.Error_result = "无效的参数";
                    errorCode.Solution = errorCode.Sub_msg;
                    break;
                case "isv.invalid-encoding":
                    errorCode.Sub_msg = "编码错误";
                    errorCode.Error_result = "无效的参数";
                    errorCode.Solution = errorCode.Sub_msg;
                    break;
                case "isv.invalid-charset":
                    errorCode.Sub_msg = "字符集错误";
                    errorCode.Error_result = "无效的参数";
                    errorCode.Solution = errorCode.Sub_msg;
                    break;
                case "isv.invalid-digest-type":
                    errorCode.Sub_msg = "摘要类型错误";
                    errorCode.Error_result = "无效的参数";
                    errorCode.Solution = errorCode.Sub_msg;
                    break;
                case "isv.invalid-digest":
                    errorCode.Sub_msg = "摘要错误";
                    errorCode.Error_result = "无效的参数";
                    errorCode.Solution = errorCode.Sub_msg;
                    break;
                case "isv.openid-error":
                    errorCode.Sub_msg = "openId转换错误";
                    errorCode.Error_result = "无效的参数";
                    errorCode.Solution = errorCode.Sub_msg;
                    break;
                case "isv.invalid-app-method":
                    errorCode.Sub_msg = "应用不包含此方法名";
                    errorCode.Error_result = "无效的参数";
                    errorCode.Solution = errorCode.Sub_msg;
                    break;
                case "isv.illegal-json":
                    errorCode.Sub_msg = "不正确的JSON格式";
                    errorCode.Error_result = "无效的参数";
                    errorCode.Solution = errorCode.Sub_msg;
                    break;
                case "isv.illegal-card-no":
                    errorCode.Sub_msg = "不正确的卡号";
                    errorCode.Error_result = "无效的参数";
                    errorCode.Solution = errorCode.Sub_msg;
                    break;
                case "isv.invalid-partnerid":
                    errorCode.Sub_msg = "userid不能对应到合法的parnter";
                    errorCode.Error_result = "无效的参数";
                    errorCode.Solution = errorCode.Sub_msg;
                    break;
                //wxpay接口错误
                case "NOAUTH":
                    errorCode.Sub_msg = "商户无此接口权限";
                    errorCode.Error_result = "商户未开通此接口权限";
                    errorCode.Solution = "请商户前往申请此接口权限";
                    break;
                case "NOTENOUGH":
                    errorCode.Sub_msg = "余额不足";
                    errorCode.Error_result = "用户帐号余额不足";
                    errorCode.Solution = "用户帐号余额不足，请用户充值或更换支付卡后再支付";
                    break;
                // ORDERPAID says the order is already paid and nothing more is needed, while
                // ORDERCLOSED asks for a new order.
                case "ORDERPAID":
                    errorCode.Sub_msg = "商户订单已支付";
                    errorCode.Error_result = "商户订单已支付，无需重复操作";
                    errorCode.Solution = "商户订单已支付，无需更多操作";
                    break;
                case "ORDERCLOSED":
                    errorCode.Sub_msg = "订单已关闭";
                    errorCode.Error_result = "当前订单已关闭，无法支付";
                    errorCode.Solution = "当前订单已关闭，请重新下单";
                    break;
                // SYSTEMERROR advises retrying with the same parameters, whereas ACQ.SYSTEM_ERROR
                // above advises querying the order first.
                case "SYSTEMERROR":
                    errorCode.Sub_msg = "系统错误";
                    errorCode.Error_result = "系统超时";
                    errorCode.Solution = "系统异常，请用相同参数重新调用";
                    break;
                // APPID_NOT_EXIST and MCHID_NOT_EXIST each point to checking that identifier, and
                // APPID_MCHID_NOT_MATCH to checking that the two belong together.
                case "APPID_NOT_EXIST":
                    errorCode.Sub_msg = "APPID不存在";
                    errorCode.Error_result = "参数中缺少APPID";
                    errorCode.Solution = "请检查APPID是否正确";
                    break;
                case "MCHID_NOT_EXIST":
                    errorCode.Sub_msg = "MCHID不存在";
                    errorCode.Error_result = "参数中缺少MCHID";
                    errorCode.Solution = "请检查MCHID是否正确";
                    break;
                case "APPID_MCHID_NOT_MATCH":
                    errorCode.Sub_msg = "appid和mch_id不匹配";
                    errorCode.Error_result = "appid和mch_id不匹配";
                    errorCode.Solution = "请确认appid和mch_id是否匹配";
                    break;
                case "LACK_PARAMS":
                    errorCode.Sub_msg = "缺少参数";
                    errorCode.Error_result = "缺少必要的请求参数";
                    errorCode.Solution = "请检查参数是否齐全";
                    break;
                // OUT_TRADE_NO_USED is a duplicate merchant order number: the same trade can't be
                // submitted more than once.
                case "OUT_TRADE_NO_USED":
                    errorCode.Sub_msg = "商户订单号重复";
                    errorCode.Error_result = "同一笔交易不能多次提交";
                    errorCode.Solution = "请核实商户订单号是否重复提交";
                    break;
                // The signature, XML format, POST method, empty body and encoding errors all point
                // the operator to how the request was built.
                case "SIGNERROR":
                    errorCode.Sub_msg = "签名错误";
                    errorCode.Error_result = "参数签名结果不正确";
                    errorCode.Solution = "请检查签名参数和方法是否都符合签名算法要求";
                    break;
                case "XML_FORMAT_ERROR":
                    errorCode.Sub_msg = "XML格式错误";
                    errorCode.Error_result = "XML格式错误";
                    errorCode.Solution = "请检查XML参数格式是否正确";
                    break;
                case "REQUIRE_POST_METHOD":
                    errorCode.Sub_msg = "请使用post方法";
                    errorCode.Error_result = "未使用post传递参数";
                    errorCode.Solution = "请检查请求参数是否通过post方法提交";
                    break;
                case "POST_DATA_EMPTY":
                    errorCode.Sub_msg = "post数据为空";
                    errorCode.Error_result = "post数据不能为空";
                    errorCode.Solution = "请检查post数据是否为空";
                    break;
                case "NOT_UTF8":
                    errorCode.Sub_msg = "编码格式错误";
                    errorCode.Error_result = "未使用指定编码格式";
                    errorCode.Solution = "请使用UTF-8编码格式 ";
                    break;
                // This is not a gateway code: the printer-offline text is passed in as the code
                // itself and comes back in all three fields, the remedy with a trailing space.
                case "打印机脱机":
                    errorCode.Sub_msg = "打印机脱机";
                    errorCode.Error_result = "打印机脱机";
                    errorCode.Solution = "打印机脱机 ";
                    break;
                // Unknown codes still give a usable result: Sub_msg echoes the raw code,
                // Error_result says the code is not in the list, and Solution asks the user to
                // contact the technical service provider.
                default:
                    errorCode.Sub_msg = Sub_Code;
                    errorCode.Error_result = "错误列表中无这条信息";
                    errorCode.Solution = "请联系星河技术服务商";
                    break;
            }

            // The result is never null; a caller can recognise an unlisted code by the default
            // Error_result text.
            return errorCode;
        }
    }
}
