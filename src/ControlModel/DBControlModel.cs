namespace NORSALIO.ControlModel
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// The supported models and their control tables, from Env/DynamixelDB.txt.
    /// </summary>
    public static class DBControlModel
    {
        private static cIni DB => new cIni(EnvControlModel.GetEnviromentPath("DynamixelDB.txt"));

        public static string[] GetSupportDynamixelList()
        {
            return DB.ReadValue("Models", "List", "").Split(',');
        }

        public static string GetModelName(int modelNumber)
        {
            return GetSupportDynamixelList().FirstOrDefault(m => DB.ReadValue(m, "ModelNumber", "") == modelNumber.ToString())
                   ?? modelNumber.ToString();
        }

        /// <summary>
        /// The control table rows of a model, each {address, size, R or RW, name}.
        /// </summary>
        public static List<string[]> GetControlTable(string model)
        {
            var rows = new List<string[]>();
            string row;
            while ((row = DB.ReadValue(model, "Row" + rows.Count, "")).Length > 0)
            {
                rows.Add(row.Split(','));
            }
            return rows;
        }
    }
}
