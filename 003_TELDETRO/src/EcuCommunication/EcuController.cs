/*
 * Holds one ECU's connection settings and a list of record ids. Its load methods reorder those ids
 * by a boolean column read from a SQLite table, and SaveState copies the settings into the shared
 * AppState. Most members are plain get/set pairs over private fields. Both load methods run one
 * query per id through the shared AppState.DbCommand and DbReader, and build a ReadingEntry for
 * each id. They then place every entry whose flag matches a chosen anchor entry first and write
 * the new order back into the record id list.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;

namespace EcuCommunication
{
    public sealed partial class EcuController
    {
        // Fields
        private string FDeviceName;
        private string FKeyColumn;
        private bool FIsVerbose;
        private bool FIsPaused;
        private bool FIsConnected;
        public ScanOutcome Transport;
        private bool FIsEnabled;
        private string FFilter;
        private bool FIsBusy;
        private string FTableName;
        private int FRowCount;
        private string FProtocol;
        private string FVersion;
        private string FLabel;
        private string FNote;
        /// <summary>
        /// Ids to look up. The load methods overwrite its elements in place with the reordered ids,
        /// so its length is unchanged by them.
        /// </summary>
        private List<int> FRecordIds;
        /// <summary>
        /// Null until a load method runs. After that it holds one entry per id in the grouped
        /// order.
        /// </summary>
        private List<ReadingEntry> FRecords;
        private string FTesterAddress;
        private string FEcuAddress;
        private string FUnit;
        private string FRange;
        private string FFormat;
        private string FIdentificationRequest;
        private string FPositiveAnswer;
        private string FStatus;
        private string FMode;
        private string FCode;
        private string FProtocolNumber;
        private bool FIsCompressed;
        private bool FIsSecure;
        private bool FIsTrusted;
        private List<string> FNames;
        private List<string> FMessages;

        // Methods
        public EcuController()
        {
            // Records is left null here. Only the id, name and message lists are created, so
            // GetRecordIds can be used at once but GetRecords cannot.
            this.SetIsConnected(false);
            this.SetIsVerbose(false);
            this.SetIsBusy(false);
            this.SetRecordIds(new List<int>());
            this.SetNames(new List<string>());
            this.SetMessages(new List<string>());
        }

        public string GetDeviceName()
        {
            return this.FDeviceName;
        }

        public void SetDeviceName(string e)
        {
            this.FDeviceName = e;
        }

        public string GetKeyColumn()
        {
            return this.FKeyColumn;
        }

        public void SetKeyColumn(string e)
        {
            this.FKeyColumn = e;
        }

        public bool GetIsVerbose()
        {
            return this.FIsVerbose;
        }

        public void SetIsVerbose(bool e)
        {
            this.FIsVerbose = e;
        }

        public bool GetIsPaused()
        {
            return this.FIsPaused;
        }

        public void SetIsPaused(bool e)
        {
            this.FIsPaused = e;
        }

        public bool GetIsConnected()
        {
            return this.FIsConnected;
        }

        public void SetIsConnected(bool e)
        {
            this.FIsConnected = e;
        }

        public bool GetIsEnabled()
        {
            return this.FIsEnabled;
        }

        public void SetIsEnabled(bool e)
        {
            this.FIsEnabled = e;
        }

        public string GetFilter()
        {
            return this.FFilter;
        }

        public void SetFilter(string e)
        {
            this.FFilter = e;
        }

        public bool GetIsBusy()
        {
            return this.FIsBusy;
        }

        public void SetIsBusy(bool e)
        {
            this.FIsBusy = e;
        }

        public string GetTableName()
        {
            return this.FTableName;
        }

        public void SetTableName(string e)
        {
            this.FTableName = e;
        }

        public int GetRowCount()
        {
            return this.FRowCount;
        }

        public void SetRowCount(int e)
        {
            this.FRowCount = e;
        }

        public string GetProtocol()
        {
            return this.FProtocol;
        }

        public void SetProtocol(string e)
        {
            this.FProtocol = e;
        }

        public string GetVersion()
        {
            return this.FVersion;
        }

        public void SetVersion(string e)
        {
            this.FVersion = e;
        }

        public string GetLabel()
        {
            return this.FLabel;
        }

        public void SetLabel(string e)
        {
            this.FLabel = e;
        }

        public string GetNote()
        {
            return this.FNote;
        }

        public void SetNote(string e)
        {
            this.FNote = e;
        }

        public List<int> GetRecordIds()
        {
            return this.FRecordIds;
        }

        /// <summary>
        /// Stores the list reference itself, so the reordering done by the load methods is also
        /// visible through the caller's list.
        /// </summary>
        public void SetRecordIds(List<int> e)
        {
            this.FRecordIds = e;
        }

        public List<ReadingEntry> GetRecords()
        {
            return this.FRecords;
        }

        public void SetRecords(List<ReadingEntry> e)
        {
            this.FRecords = e;
        }

        public string GetTesterAddress()
        {
            return this.FTesterAddress;
        }

        public void SetTesterAddress(string e)
        {
            this.FTesterAddress = e;
        }

        public string GetEcuAddress()
        {
            return this.FEcuAddress;
        }

        public void SetEcuAddress(string e)
        {
            this.FEcuAddress = e;
        }

        public string GetUnit()
        {
            return this.FUnit;
        }

        public void SetUnit(string e)
        {
            this.FUnit = e;
        }

        public string GetRange()
        {
            return this.FRange;
        }

        public void SetRange(string e)
        {
            this.FRange = e;
        }

        public string GetFormat()
        {
            return this.FFormat;
        }

        public void SetFormat(string e)
        {
            this.FFormat = e;
        }

        public string GetIdentificationRequest()
        {
            return this.FIdentificationRequest;
        }

        public void SetIdentificationRequest(string e)
        {
            this.FIdentificationRequest = e;
        }

        public string GetPositiveAnswer()
        {
            return this.FPositiveAnswer;
        }

        public void SetPositiveAnswer(string e)
        {
            this.FPositiveAnswer = e;
        }

        public string GetStatus()
        {
            return this.FStatus;
        }

        public void SetStatus(string e)
        {
            this.FStatus = e;
        }

        public string GetMode()
        {
            return this.FMode;
        }

        public void SetMode(string e)
        {
            this.FMode = e;
        }

        public string GetCode()
        {
            return this.FCode;
        }

        public void SetCode(string e)
        {
            this.FCode = e;
        }

        public string GetProtocolNumber()
        {
            return this.FProtocolNumber;
        }

        public void SetProtocolNumber(string e)
        {
            this.FProtocolNumber = e;
        }

        public bool GetIsCompressed()
        {
            return this.FIsCompressed;
        }

        public void SetIsCompressed(bool e)
        {
            this.FIsCompressed = e;
        }

        public bool GetIsSecure()
        {
            return this.FIsSecure;
        }

        public void SetIsSecure(bool e)
        {
            this.FIsSecure = e;
        }

        public bool GetIsTrusted()
        {
            return this.FIsTrusted;
        }

        public void SetIsTrusted(bool e)
        {
            this.FIsTrusted = e;
        }

        public List<string> GetNames()
        {
            return this.FNames;
        }

        public void SetNames(List<string> e)
        {
            this.FNames = e;
        }

        public List<string> GetMessages()
        {
            return this.FMessages;
        }

        public void SetMessages(List<string> e)
        {
            this.FMessages = e;
        }

        /// <summary>
        /// Reorders the ids so that those whose flag equals the first id's flag come first, keeping
        /// the relative order within each group. Example: ids [5,7,9] with flags [true,false,true]
        /// give records [5,9,7], and the id list becomes [5,9,7].
        /// </summary>
        public void LoadRecords(int nb)
        {
            this.SetRecords(new List<ReadingEntry>());
            List<ReadingEntry> first = new List<ReadingEntry>();
            List<ReadingEntry> second = new List<ReadingEntry>();
            // Runs one query per id, so duplicate ids produce duplicate entries.
            foreach (int num in this.GetRecordIds())
            {
                // ReadingEntry is a struct, so Add stores a copy. The id and flag must therefore
                // be set before the entry is added.
                ReadingEntry entry;
                entry = new ReadingEntry();
                entry.SetId(num);
                try
                {
                    // Closes the reader left by the previous query before the shared command runs
                    // again. Any exception here, such as when no reader exists yet, is ignored.
                    AppState.DbReader.Close();
                }
                catch
                {
                }
                // The query text is assembled from the table name, the key column and the numeric
                // id, placed between fixed fragments.
                AppState.DbCommand.CommandText = StringTable.Get(-1675243735) + this.GetTableName() + StringTable.Get(-1675263959) + this.GetKeyColumn() + StringTable.Get(-1675263944) + num.ToString() + StringTable.Get(-1675263808);
                AppState.DbReader = AppState.DbCommand.ExecuteReader();
                // Only the first row of the result is read.
                AppState.DbReader.Read();
                entry.SetFlag(AppState.ReadBoolField(StringTable.Get(-1675243582)));
                first.Add(entry);
            }
            // Requires at least one id: with an empty list, first[0] throws and nothing in this
            // method catches it.
            this.GetRecords().Add(first[0]);
            // Starts at 1 because first[0] is the anchor and has already been added. Entries with
            // its flag follow it; the rest wait in second and are appended after.
            for (int i = 1; i < first.Count; i++)
            {
                if (first[i].GetFlag() == first[0].GetFlag())
                {
                    this.GetRecords().Add(first[i]);
                }
                else
                {
                    second.Add(first[i]);
                }
            }
            foreach (ReadingEntry entry in second)
            {
                this.GetRecords().Add(entry);
            }
            // Records and ids have the same count here, since each id yielded exactly one entry,
            // so every index j is valid for both lists.
            for (int j = 0; j < this.GetRecords().Count; j++)
            {
                this.GetRecordIds()[j] = this.GetRecords()[j].GetId();
            }
        }

        /// <summary>
        /// Groups entries the same way as LoadRecords, but the anchor is the first loaded entry
        /// that the TargetMatcher accepts, with nb as its target, and the outcome is logged.
        /// Example: ids [5,7,9] with flags [true,false,false], with the matcher accepting 9, give
        /// records [9,7,5].
        /// </summary>
        public void LoadMatchingRecords(int nb)
        {
            TargetMatcher matcher = new TargetMatcher();
            matcher.TargetValue = nb;
            // Reset before the try, so a failure during the queries or the anchor lookup leaves
            // Records empty and the id list unchanged.
            this.SetRecords(new List<ReadingEntry>());
            List<ReadingEntry> loaded = new List<ReadingEntry>();
            List<ReadingEntry> others = new List<ReadingEntry>();
            try
            {
                foreach (int num in this.GetRecordIds())
                {
                    ReadingEntry entry;
                    entry = new ReadingEntry();
                    entry.SetId(num);
                    try
                    {
                        AppState.DbReader.Close();
                    }
                    catch
                    {
                    }
                    AppState.DbCommand.CommandText = StringTable.Get(-1675243735) + this.GetTableName() + StringTable.Get(-1675263959) + this.GetKeyColumn() + StringTable.Get(-1675263944) + num.ToString() + StringTable.Get(-1675263808);
                    AppState.DbReader = AppState.DbCommand.ExecuteReader();
                    AppState.DbReader.Read();
                    entry.SetFlag(AppState.ReadBoolField(StringTable.Get(-1675243582)));
                    loaded.Add(entry);
                }
                // FindIndex returns -1 when nothing matches. loaded[-1] then throws, and the catch
                // below logs it.
                int index = loaded.FindIndex(new Predicate<ReadingEntry>(matcher.Matches));
                this.GetRecords().Add(loaded[index]);
                loaded.Remove(loaded[index]);
                // Starts at 0 because the anchor has already been removed from loaded.
                for (int i = 0; i < loaded.Count; i++)
                {
                    if (loaded[i].GetFlag() == this.GetRecords()[0].GetFlag())
                    {
                        this.GetRecords().Add(loaded[i]);
                    }
                    else
                    {
                        others.Add(loaded[i]);
                    }
                }
                foreach (ReadingEntry entry in others)
                {
                    this.GetRecords().Add(entry);
                }
                // Builds a log line from the reordered ids, each followed by a separator. Trim
                // strips whitespace at both ends before the closing fragment is appended.
                string str = StringTable.Get(-1675243570);
                for (int j = 0; j < this.GetRecords().Count; j++)
                {
                    this.GetRecordIds()[j] = this.GetRecords()[j].GetId();
                    str = str + this.GetRecordIds()[j].ToString() + StringTable.Get(-1675255690);
                }
                str = str.Trim() + StringTable.Get(-1675259875);
                // Logs the key column, with one fixed fragment removed, followed by the ordered id
                // list.
                AppState.AppendLog(StringTable.Get(-1675243562) + this.GetKeyColumn().Replace(StringTable.Get(-1675243522), string.Empty) + StringTable.Get(-1675243640) + str, false);
            }
            catch (Exception exception)
            {
                // A failure produces two log entries: a message naming the key column, then the
                // full exception text.
                AppState.AppendLog(StringTable.Get(-1675243623) + this.GetKeyColumn().Replace(StringTable.Get(-1675243522), string.Empty) + StringTable.Get(-1675244470), false);
                AppState.AppendLog(exception.ToString(), true);
            }
        }

        /// <summary>
        /// Copies the stored connection values into AppState globals. The pairs follow the
        /// assignments, not the names; for example, Unit feeds SourceId and the compressed flag
        /// feeds IsBusy.
        /// </summary>
        public void SaveState()
        {
            // Must run before the next line: it keeps the previous ConnectionMode in
            // ConnectionStatus before the protocol overwrites it.
            AppState.ConnectionStatus = AppState.ConnectionMode;
            AppState.ConnectionMode = this.GetProtocol();
            AppState.ConnectionLabel = this.GetLabel();
            AppState.TesterAddress = this.GetTesterAddress();
            AppState.EcuAddress = this.GetEcuAddress();
            AppState.SourceId = this.GetUnit();
            AppState.TargetId = this.GetRange();
            AppState.ServiceId = this.GetFormat();
            AppState.LastCommand = this.GetIdentificationRequest();
            AppState.LastResponse = this.GetPositiveAnswer();
            AppState.ProtocolName = this.GetStatus();
            AppState.ProtocolLabel = this.GetMode();
            AppState.ProtocolNumber = this.GetProtocolNumber();
            AppState.CommandBuffer = this.GetCode();
            AppState.IsBusy = this.GetIsCompressed();
        }

        private sealed partial class TargetMatcher
        {
            /// <summary>
            /// Set from nb in LoadMatchingRecords before the matcher is passed to FindIndex.
            /// </summary>
            public int TargetValue;
        }

        public partial struct ReadingEntry
        {
            /// <summary>
            /// The id and flag of one queried row, written through SetId and SetFlag. Entries are
            /// grouped by comparing the flag.
            /// </summary>
            private int id;
            private bool flag;
        }
    }
}
