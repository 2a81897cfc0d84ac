namespace SuperClass.Route
{
    /// <summary>
    /// 平台服务器列表
    /// </summary>
    public struct RouteModel
    {
        /// <summary>
        /// 地址编号
        /// </summary>
        public string id;
        /// <summary>
        /// 服务器IP地址_1
        /// </summary>
        public string ip_1;
        /// <summary>
        /// 服务器IP地址_2
        /// </summary>
        public string ip_2;
        /// <summary>
        /// 网址
        /// </summary>
        public string url;
        /// <summary>
        /// 服务器类型
        /// </summary>
        public string type;
        /// <summary>
        /// 数据库编号
        /// </summary>
        public string db_num;
        /// <summary>
        /// 地址中文转意
        /// </summary>
        public string address;
    }

    
}
