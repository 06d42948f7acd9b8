/*
 * Handles device data: runs caller-built SQL statements as given and fills an app-update record
 * from keys read out of AppUpdateConfig.xml.
 */
using System;
using Raltador.Classroom.Model.Db;
using Raltador.Classroom.DAL.Util;
using Raltador.Classroom.Model.Biz;

namespace Raltador.Classroom.DAL.Db
{
    public class DeviceDAL : BaseDAL<Device>
    {
        public void UpdateDeviceICron(string sql)
        {
            _dbh.ExecuteNonQuery(sql);
        }

        public Biz_AppUpdate CheckUpdate()
        {
            Biz_AppUpdate res = new Biz_AppUpdate();
            // Any exception is swallowed, so fields read before a failure keep their values and
            // the rest stay at their defaults.
            try
            {
                XmlConfigUtil util = new XmlConfigUtil("AppUpdateConfig.xml");
                res.AppName = util.Read("AppName");
                res.ApkName = util.Read("ApkName");
                res.VerName = util.Read("VerName");
                res.VerCode = util.Read("VerCode");
                res.FilePath = util.Read("FilePath");
                
            }
            catch (Exception)
            {
            }
            return res;
        }
    }
}
