/*
 * Abstract editable base that records who created and last modified a record, on which machine and
 * when. Derived types implement the six audit properties. InitNew clears them, setting dates to
 * null and strings to empty. SetCreation and SetModification each fill one group and stamp
 * DateTime.Now when no date is passed. CreatorInfo and ModificatorInfo render a user and machine
 * pair as display text through FormatInfo.
 */
using BLToolkit.EditableObjects;
using BLToolkit.Mapping;
using System;

namespace Renletec.DAL
{
    public abstract class CreationInfo : EditableObject
    {
        public string CreatorInfo
        {
            get { return FormatInfo(CreationUser, CreationMachine); }
        }

        public string ModificatorInfo
        {
            get { return FormatInfo(ModificationUser, ModificationMachine); }
        }

        public abstract DateTime? CreationDate { get; internal set; }

        public abstract DateTime? ModificationDate { get; internal set; }

        public abstract string CreationUser { get; internal set; }

        public abstract string CreationMachine { get; internal set; }

        public abstract string ModificationUser { get; internal set; }

        public abstract string ModificationMachine { get; internal set; }

        public virtual void InitNew()
        {
            CreationDate = null;
            ModificationDate = null;
            CreationUser = String.Empty;
            CreationMachine = String.Empty;
            ModificationUser = String.Empty;
            ModificationMachine = String.Empty;
        }
        
        public void SetCreation(String user, String machine)
        {
            // DateTime.Now is local time, not UTC.
            SetCreation(user, machine, DateTime.Now);
        }

        public void SetCreation(String user, String machine, DateTime date)
        {
            CreationDate = date;
            CreationUser = user;
            CreationMachine = machine;
        }

        public void SetModification(String user, String machine)
        {
            SetModification(user, machine, DateTime.Now);
        }

        public void SetModification(String user, String machine, DateTime date)
        {
            ModificationDate = date;
            ModificationUser = user;
            ModificationMachine = machine;
        }

        /// <summary>
        /// Returns empty only when both parts are null or whitespace; otherwise a blank part shows
        /// as NA, so user "admin" with a blank machine gives "admin @ NA".
        /// </summary>
        private static string FormatInfo(string user, string machine)
        {
            if (string.IsNullOrWhiteSpace(user) && string.IsNullOrWhiteSpace(machine))
            {
                return string.Empty;
            }

            return string.Format("{0} @ {1}", !string.IsNullOrWhiteSpace(user) ? user : "NA",
                                              !string.IsNullOrWhiteSpace(machine) ? machine : "NA");
        }
    }
}
