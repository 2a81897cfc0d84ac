/*
 * Loads a list of route entries from a JSON file on first lookup and searches it by id.
 * GetServerRouteByid fills the static routes list through ReadData when that list is null or
 * empty. If no file exists, ReadData first writes default entries via SetDefaultData, then reads
 * the whole file as UTF-8 and deserializes it. SetDefaultData needs routes to exist already,
 * because AddRoute appends to that shared list. SetRoutes overwrites the file with the given text,
 * creating its folder first.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using Newtonsoft.Json;
namespace SuperClass.Route
{
    public static class RouteOperator
    {
        
        /// <summary>
        /// Shared by SetRoutes and ReadData, so the file written on first use is the same one read
        /// back.
        /// </summary>
        static string savePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "SuperCashier\\server.rot";//文件保存路径

        /// <summary>
        /// 路由集合
        /// </summary>
        static List<RouteModel> routes;
        /// <summary>
        /// 路由数据
        /// </summary>
        static string data;
        /// <summary>
        /// 保存路由信息
        /// </summary>
        /// <param name="routeData">路由数据</param>
        /// <returns>保存成功 true </returns>
        public static bool SetRoutes(string routeData)
        {
            FileStream fsWrite = null;
            try
            {
                string dir = Path.GetDirectoryName(savePath);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                // FileMode.Create truncates an existing file, so the stored text replaces the old
                // content rather than being appended.
                fsWrite = new FileStream(savePath, FileMode.Create, FileAccess.Write);
                byte[] buffer = Encoding.UTF8.GetBytes(routeData);
                fsWrite.Write(buffer, 0, buffer.Length);
                return true;
            }
            finally
            {
                if (fsWrite != null) fsWrite.Close();
            }
        }

        /// <summary>
        /// 根据路由id，获取路由对象
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static RouteModel GetServerRouteByid(string id)
        {
            //第一次调用，初始化
            if (routes == null || routes.Count==0)
            {
                // A fresh list is needed before ReadData because on first run SetDefaultData
                // appends to it through AddRoute; afterwards ReadData replaces it with the
                // deserialized list.
                routes = new List<RouteModel>();

                ReadData();//读取数据
            }

            foreach (var item in routes)
            {
                // Exact string equality is used, so "1000" matches but " 1000" does not; if ids
                // repeat, the first entry in file order wins.
                if (item.id==id)
                {
                    return item;
                }
            }

            // Reached for any id not in the list; no default entry is returned.
            throw new Exception("查找地址失败");
        }

        static void ReadData()//读取数据
        {
            FileStream fsRead=null;
            try
            {
                if (!File.Exists(savePath))
                {
                    // Writes the defaults to disk, then falls through so they are read back like
                    // any stored list.
                    SetDefaultData();//设置默认数据
                }
                fsRead=new FileStream(savePath,FileMode.Open,FileAccess.Read);
                long length=fsRead.Length;//文件数据长度

                byte[] buffer=new byte[length];
                fsRead.Read(buffer,0,(int)length);
                data=Encoding.UTF8.GetString(buffer);//读取数据
                // JSON property names match RouteModel's public fields because the same serializer
                // wrote them in SetDefaultData.
                routes=JsonConvert.DeserializeObject<List<RouteModel>>(data);
            }
            finally
            {
                if (fsRead != null) fsRead.Close();
            }
        }

        
        static void SetDefaultData()//如果没有找到默认的配置文件，则自动设置第一次的数据
        {
            AddRoute("1000", "203.0.113.10", "","store.example", "store", "3", "外滩服务器");
            AddRoute("1001", "203.0.113.10", "", "collect.example", "collect", "2", "外滩服务器");
            AddRoute("1002", "203.0.113.10", "", "company.example", "company", "1", "外滩服务器");
            AddRoute("1003", "203.0.113.10", "", "customer.example", "customer", "384", "外滩服务器");
            AddRoute("1004", "203.0.113.10", "", "api.example", "leadbrand", "384", "外滩服务器");
            AddRoute("1005", "203.0.113.10", "", "file.example", "file", "384", "外滩服务器");
      
            // The six entries just added are serialized to the text that SetRoutes stores and data
            // keeps.
            data = JsonConvert.SerializeObject(routes);

            SetRoutes(data);//保存数据
        }

        static void AddRoute(string id, string ip_1, string ip_2,string url, string type, string db_num, string address)
        {
            // Each entry is a struct, so the list holds a copy. All seven fields are assigned
            // before the Add, which the compiler requires for an unassigned local struct.
            RouteModel model;
            model.id = id;
            model.ip_1 = ip_1;
            model.ip_2 = ip_2;
            model.url = url;
            model.type = type;
            model.db_num = db_num;
            model.address = address;

            routes.Add(model);
        }
    }
}
