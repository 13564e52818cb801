/*
 * Turns seven configured delimiter sequences (start, field, structured field, record, repeating
 * field, repeating record, end) into the literal delimiter strings, and keeps both forms. The
 * constructor stores each raw sequence, then passes it through convertSequence, which replaces
 * each backslash-prefixed three-digit group with the character of that code. The properties then
 * return either the raw sequence or the converted delimiter. All conversion happens once, in the
 * constructor, so the object is read-only afterwards. The constructor and each conversion log
 * their entry and exit through MMPLog.
 */
using System;
using System.Text;
using Belrera.DMSIntegration.Data;

namespace Belrera.DMSIntegration.MMP
{
    /// <summary>
    /// Represents a collection of MMP delimiters.
    /// </summary>
    /// <remarks>
    /// Reference: MMP 3.1 - Section 5.3
    /// </remarks>
    public class Delimiters
    {
        #region Private Data

        /// <summary>
        /// Converted delimiters built by convertSequence in the constructor; the properties named
        /// ...Delimiter return these.
        /// </summary>
        private string startDelimiter;
        private string fieldDelimiter;
        private string structuredFieldDelimiter;
        private string recordDelimiter;
        private string repeatingFieldDelimiter;
        private string repeatingRecordDelimiter;
        private string endDelimiter;
        /// <summary>
        /// The constructor arguments kept unchanged, so callers can still read the configured
        /// backslash form through the ...Sequence properties.
        /// </summary>
        private string startsequence;
        private string endsequence;
        private string fieldsequence;
        private string recordsequence;
        private string repeatFieldSequence;
        private string repeatRecordSequence;
        private string structuredFieldSequence;

        #endregion Private Data

        #region Constructor

        public Delimiters(string startSequence,
                          string fieldSequence,
                          string structuredFieldSequence,
                          string recordSequence,
                          string repeatingFieldSequence,
                          string repeatingRecordSequence,
                          string endSequence)
        {
            // Logs the raw arguments on entry; the matching exit log in the finally block runs
            // even when a conversion throws.
            MMPLog.Log(
                MMPLogType.EnterMethod,
                string.Empty,
                startSequence,
                fieldSequence,
                recordSequence,
                repeatingFieldSequence,
                repeatingRecordSequence,
                endSequence);

            try
            {
                // Raw values are stored as given; a null argument is stored here but then makes
                // its convertSequence call throw NullReferenceException.
                this.startsequence = startSequence;
                this.fieldsequence = fieldSequence;
                this.structuredFieldSequence = structuredFieldSequence;
                this.recordsequence = recordSequence;
                this.repeatFieldSequence = repeatingFieldSequence;
                this.repeatRecordSequence = repeatingRecordSequence;
                this.endsequence = endSequence;

                // Each sequence is converted on its own, in this order; if one throws, the
                // delimiter fields after it stay null, and the exit log shows them that way.
                this.startDelimiter = this.convertSequence(startSequence);
                this.fieldDelimiter = this.convertSequence(fieldSequence);
                this.structuredFieldDelimiter = this.convertSequence(structuredFieldSequence);
                this.recordDelimiter = this.convertSequence(recordSequence);
                this.repeatingFieldDelimiter = this.convertSequence(repeatingFieldSequence);
                this.repeatingRecordDelimiter = this.convertSequence(repeatingRecordSequence);
                this.endDelimiter = this.convertSequence(endSequence);
            }
            finally
            {
                MMPLog.Log(
                    MMPLogType.ExitMethod,
                    string.Empty,
                    this.startDelimiter,
                    this.fieldDelimiter,
                    this.recordDelimiter,
                    this.repeatingFieldDelimiter,
                    this.repeatingRecordDelimiter,
                    this.endDelimiter);
            }
        }

        #endregion Constructor

        #region Public Properties

        /// <summary>
        /// Gets the start delimiter.
        /// </summary>
        public string StartDelimiter
        {
            // Returns the converted form built by convertSequence, not the raw text that
            // StartSequence returns.
            get
            {
                return this.startDelimiter;
            }
        }

        /// <summary>
        /// Gets the field delimiter.
        /// </summary>
        public string FieldDelimiter
        {
            get
            {
                return this.fieldDelimiter;
            }
        }

        /// <summary>
        /// Gets the structured field delimiter.
        /// </summary>
        public string StructuredFieldDelimiter
        {
            get
            {
                return this.structuredFieldDelimiter;
            }
        }

        /// <summary>
        /// Gets the record delimiter.
        /// </summary>
        public string RecordDelimiter
        {
            get
            {
                return this.recordDelimiter;
            }
        }

        /// <summary>
        /// Gets the repeating field delimiter.
        /// </summary>
        public string RepeatingFieldDelimiter
        {
            get
            {
                return this.repeatingFieldDelimiter;
            }
        }

        /// <summary>
        /// Gets the repeating record delimiter.
        /// </summary>
        public string RepeatingRecordDelimiter
        {
            get
            {
                return this.repeatingRecordDelimiter;
            }
        }

        /// <summary>
        /// Gets the end delimiter.
        /// </summary>
        public string EndDelimiter
        {
            get
            {
                return this.endDelimiter;
            }
        }

        /// <summary>
        /// Gets the start sequence.
        /// </summary>
        public string StartSequence
        {
            // Returns the raw text exactly as passed to the constructor, with its backslash groups
            // not converted.
            get
            {
                return this.startsequence;
            }
        }

        /// <summary>
        /// Gets the end sequence.
        /// </summary>
        public string EndSequence
        {
            get
            {
                return this.endsequence;
            }
        }

        /// <summary>
        /// Gets the field sequence.
        /// </summary>
        public string FieldSequence
        {
            get
            {
                return this.fieldsequence;
            }
        }

        /// <summary>
        /// Gets the record sequence.
        /// </summary>
        public string RecordSequence
        {
            get
            {
                return this.recordsequence;
            }
        }

        /// <summary>
        /// Gets the repeating field sequence.
        /// </summary>
        public string RepeatFieldSequence
        {
            get
            {
                return this.repeatFieldSequence;
            }
        }

        /// <summary>
        /// Gets the repeating record sequence.
        /// </summary>
        public string RepeatRecordSequence
        {
            get
            {
                return this.repeatRecordSequence;
            }
        }

        /// <summary>
        /// Gets the structured field sequence.
        /// </summary>
        public string StructuredFieldSequence
        {
            get
            {
                return this.structuredFieldSequence;
            }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Lists six of the converted delimiters; the structured field delimiter is not among them,
        /// and control characters are written into the text as they are.
        /// </summary>
        public override string ToString()
        {
            return string.Format(
                "Delimiters: (start={0}, field={1}, record={2}, repeatingField={3}, repeatingRecord={4}, end={5})",
                this.startDelimiter,
                this.fieldDelimiter,
                this.recordDelimiter,
                this.repeatingFieldDelimiter,
                this.repeatingRecordDelimiter,
                this.endDelimiter);
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Splits the sequence on backslashes and rebuilds it: a piece that is exactly three digits
        /// after trimming becomes the one character with that code, any other piece is appended
        /// unchanged, and the backslashes themselves are dropped. For example "\013\010" splits
        /// into "", "013" and "010", giving the two characters with codes 13 and 10; "A\12" gives
        /// "A12" because "12" has only two digits.
        /// </summary>
        private string convertSequence(string sequence)
        {
            MMPLog.Log(MMPLogType.EnterMethod, string.Empty, sequence);

            string charList = string.Empty;
            try
            {
                StringBuilder delimiter = new StringBuilder();
                // The count of 2000 caps the number of pieces; past that, the last piece keeps the
                // remaining backslashes as plain text.
                string[] splitSequence = sequence.Split(new[] { '\\' }, 2000);

                for (int i = 0; i < splitSequence.Length; i++)
                {
                    // The trimmed copy is used only for the test; a piece such as " 65" passes it
                    // and is converted from the untrimmed text, and Convert.ToByte accepts white
                    // space around the digits.
                    string testString = splitSequence[i].Trim();
                    if (testString.Length == 3 &&
                        char.IsNumber(testString[0]) &&
                        char.IsNumber(testString[1]) &&
                        char.IsNumber(testString[2]))
                    {
                        // Groups from 000 to 255 fit in a byte; a three-digit group above 255,
                        // such as 300, makes Convert.ToByte throw OverflowException, and that
                        // exception leaves the constructor.
                        delimiter.Append((char)Convert.ToByte(splitSequence[i]));
                    }
                    else
                    {
                        delimiter.Append(splitSequence[i]);
                    }
                }

                // charList is assigned before the return so the finally block can log the result;
                // if an exception occurs, it logs the empty string it started with.
                charList = delimiter.ToString();
                return charList;
            }
            finally
            {
                MMPLog.Log(MMPLogType.ExitMethod, string.Empty, charList);
            }
        }

        #endregion Private Methods
    }
}
