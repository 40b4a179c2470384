// Stand-in for the AutoScale word bank: the WordBank table (FormName, Language, ControlName, ControlText) of AutoScale.xml.
using System.Data;
using System.Globalization;
using System.Linq;

namespace AutoScale.BLL
{
    public class B_WordBank
    {
        /// <summary>
        /// The form's rows for the current UI language, as ControlName and ControlText.
        /// </summary>
        public DataTable GetMultiLanguageWords(string formName)
        {
            return DataFile.Use(dataSet =>
            {
                DataTable words = new DataTable("WordBank");
                words.Columns.Add("ControlName");
                words.Columns.Add("ControlText");
                DataTable table = DataFile.Table(dataSet, "WordBank", "FormName", "Language", "ControlName", "ControlText");
                foreach (DataRow row in table.Rows.Cast<DataRow>().Where(r => r["FormName"].ToString() == formName && r["Language"].ToString() == CultureInfo.CurrentUICulture.Name))
                {
                    words.Rows.Add(row["ControlName"], row["ControlText"]);
                }
                return words;
            });
        }
    }
}
