using System;
using Raltador.SOA.Bridge;

namespace Raltador.Classroom.SOA.ICron
{
    /// <summary>
    ///Raltador.Classroom.SOA.ICron.Listener
    /// </summary>
    class Listener: global::Raltador.SOA.Bridge.ICron
    {
        /// <summary>
        /// Supplies a fixed schedule expression for the ICron base to read.
        /// </summary>
        public override String RunTime
        {
            get { return "* * * * * * 00 *"; }
        }

        public override void Run ()
        {
            // Removes entries whose CheckTime is one minute old or older, locking SyncRoot so
            // other code holding that lock cannot change MemoryList meanwhile.
            lock (AndroidGlobal.SyncRoot) AndroidGlobal.MemoryList.RemoveAll(e=> e.CheckTime <= DateTime.Now.AddMinutes(-1));
        }
    }
}
