/*
 * Fills three static lists with the provinces, cities and districts found in the bundled district
 * JSON, sorting each entry by its region_type: 1 for province, 2 for city, 3 for district. The
 * lists and counters are static, so every instance shares them and they persist after get_district
 * returns.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace EvbeVio
{
    class GetDistrict
    {
        public class District_List
        {
            public Int32 region_id { get; set; }
            public Int32 parent_id { get; set; }
            public string region_name { get; set; }
        }
        public class City_List
        {
            public Int32 region_id { get; set; }
            public Int32 parent_id { get; set; }
            public string region_name { get; set; }
        }
        public class Province_List
        {
            public Int32 region_id { get; set; }
            public string region_name { get; set; }
        }
        /// <summary>
        /// These counters are reset to zero at the start of each get_district call, while the lists
        /// are only ever appended to.
        /// </summary>
        public static Int32 province_num, city_num, district_num;
        public static List<Province_List> province_list = new List<Province_List>();
        public static List<City_List> city_list = new List<City_List>();
        public static List<District_List> district_list = new List<District_List>();


        public void get_district()
        {
            string json = Resource.district_txt;

            district_num = city_num = province_num = 0;
            JObject regions = (JObject)JsonConvert.DeserializeObject(json);
            // The loop runs as many times as the JSON's size field says, not by counting the
            // entries of list.
            for (int i = 0; i < Convert.ToInt32(regions["size"].ToString()); i++)
            {
                // region_type is compared as text; entries with any other value are skipped.
                // Province entries keep no parent_id.
                if (regions["list"][i]["region_type"].ToString() == "3")
                {
                    GetDistrict.district_list.Add(new District_List() { region_id = Convert.ToInt32(regions["list"][i]["region_id"].ToString()), region_name = regions["list"][i]["region_name"].ToString(), parent_id = Convert.ToInt32(regions["list"][i]["parent_id"].ToString()) });
                    GetDistrict.district_num++;
                }
                else
                    if (regions["list"][i]["region_type"].ToString() == "2")
                {
                    GetDistrict.city_list.Add(new City_List() { region_id = Convert.ToInt32(regions["list"][i]["region_id"].ToString()), region_name = regions["list"][i]["region_name"].ToString(), parent_id = Convert.ToInt32(regions["list"][i]["parent_id"].ToString()) });
                    GetDistrict.city_num++;
                }
                else
                    if (regions["list"][i]["region_type"].ToString() == "1")
                    {
                        GetDistrict.province_list.Add(new Province_List() { region_id = Convert.ToInt32(regions["list"][i]["region_id"].ToString()), region_name = regions["list"][i]["region_name"].ToString() });
                        GetDistrict.province_num++;
                    }
            }
        }
    }
}
