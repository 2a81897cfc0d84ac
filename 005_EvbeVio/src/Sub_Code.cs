/*
 * What ErrorCode.errorMessage returns for a gateway error code.
 */
namespace EvbeVio
{
    internal class Sub_Code
    {
        public string Sub_code;
        public string Sub_msg;
        public string Error_result;
        public string Solution;
    }
}
