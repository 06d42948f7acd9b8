/*
 * Updates setting rows, either as a batch update that first uploads a Logo image or as a single
 * SQL update of the CityWeather setting.
 */
using System;
using System.Collections.Generic;
using Raltador.Classroom.Model.Db;
using Raltador.Classroom.DAL.Util;
namespace Raltador.Classroom.DAL.Db
{
    public class SettingDAL : BaseDAL<Setting>
    {
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// 修改配置项
        /// </summary>
        /// <param name="list">list列表，id是需要修改的Id</param>
        /// <returns>是否修改成功</returns>
        public bool UpdateSetting(List<Setting> list)
        {
            foreach (Setting set in list)
            {
                // Only the first setting named Logo is looked at, because the loop stops there.
                // When LogoBase64 is present, that setting's Result is replaced by the path
                // UploadFile returns.
                if (set.Name == "Logo")
                {
                    if (!string.IsNullOrEmpty(set.Name) && !string.IsNullOrEmpty(set.LogoBase64))
                    {
                        set.Result = FileUtil.UploadFile(set.LogoBase64, set.Result);
                    }
                    break;
                }
            }
            
            return new SettingDAL().Updates(list);
        }

        public bool UpdateCityWeather(string s)
        {
            string sql = string.Format("Update db_setting set Result = '{0}' Where Name = 'CityWeather'", EscapeSql(s));
            // Returns false when no row is affected, for example when no setting named CityWeather
            // exists.
            if (_dbh.ExecuteNonQuery(sql) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
