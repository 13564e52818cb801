/*
 * Holds a list of repeating records, where each record is an array of MessageField built from a
 * blank template that is copied at construction. AddRecord creates each new row: it copies every
 * template field, appends the new array to the list and returns it to the caller to fill in. The
 * record name falls back to "record" when none or an empty one is given. RecordFieldCount reports
 * the template's width.
 */
using System;
using System.Collections;
using Belrera.DMSIntegration.Data;

namespace Belrera.DMSIntegration.MMP
{
    public class MessageRecordCollection : CollectionBase
    {
        private readonly String recordName;
        private readonly int arraySize;
        private readonly MessageField[] recordTemplate;

        public MessageRecordCollection(MessageField[] initialBlankRecord) : this(initialBlankRecord, null)
        {
        }

        /// <summary>
        /// initialBlankRecord must not be null, because its Length is read here. If that read
        /// throws, the finally block logs arraySize as 0 and recordTemplate as null.
        /// </summary>
        public MessageRecordCollection(MessageField[] initialBlankRecord, String recordName)
        {
            MMPLog.Log(MMPLogType.EnterMethod, "", initialBlankRecord);
            try
            {
                if (recordName == null || recordName.Length == 0)
                {
                    this.recordName = "record";
                }
                else
                {
                    this.recordName = recordName;
                }

                this.arraySize = initialBlankRecord.Length;
                // Array Clone copies only the field references, so the template still shares
                // MessageField objects with the caller's array. AddRecord clones each field on its
                // own for this reason.
                this.recordTemplate = (MessageField[])initialBlankRecord.Clone();
            }
            finally
            {
                MMPLog.Log(MMPLogType.ExitMethod, "", arraySize, recordTemplate);
            }
        }

        /// <summary>
        /// CollectionBase stores items as object, so the getter casts each one back to
        /// MessageField[].
        /// </summary>
        public MessageField[] this[int index]
        {
            get { return (MessageField[])List[index]; }
            set { List[index] = value; }
        }

        public MessageField[] AddRecord()
        {
            MMPLog.Log(MMPLogType.EnterMethod, "");
            try
            {
                MessageField[] tempMsgArray = new MessageField[this.recordTemplate.Length];
                for (int i = 0; i < this.recordTemplate.Length; i++)
                {
                    // Each field is cloned for every record, so each record holds its own
                    // MessageField objects rather than the template's.
                    tempMsgArray[i] = (MessageField)this.recordTemplate[i].Clone();
                }
                List.Add(tempMsgArray);
                return tempMsgArray;
            }
            finally
            {
                MMPLog.Log(MMPLogType.ExitMethod, "");
            }
        }

        public override String ToString()
        {
            return String.Format("MMP Message Record Collection");
        }

        public int RecordFieldCount
        {
            get { return arraySize; }
        }

        public String RecordName
        {
            get { return recordName; }
        }
    }
}
