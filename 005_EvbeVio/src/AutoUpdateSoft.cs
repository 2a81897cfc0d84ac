/*
 * Answer of update/starter_edition_update (evbevio.AutoUpdate): num files, each with its name, MD5
 * (ciphertext), version and download address.
 */
using System.Collections.Generic;

namespace EvbeVio.new_version
{
    public class AutoUpdateSoft
    {
        public int num;
        public List<UpdateFile> list;

        public class UpdateFile
        {
            public string file_name;
            public string ciphertext;
            public string version;
            public string url;
        }
    }
}
