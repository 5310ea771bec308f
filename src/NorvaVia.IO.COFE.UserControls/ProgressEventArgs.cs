/*
 * Event data for progress reports: the constructor passes an id, text, work kind, status and
 * result to init, which stores them in properties that only this class can set, while a static
 * counter hands out ids through NewID.
 */
using System;
using System.IO.Tools;

namespace NorvaVia.IO.COFE.UserControls
{

    public class ProgressEventArgs : EventArgs
    {
        private string text = null;
        public string Text
        {
            get { return text; }
            private set { text = value; }
        }

        private uint idValue = 0;
        public uint ID
        {
            get { return idValue; }
            private set { idValue = value; }
        }

        private WorkType work;
        public WorkType Work
        {
            get { return work; }
            private set { work= value; }
        }

        private WorkStatusType workStatus;
        public WorkStatusType WorkStatus
        {
            get { return workStatus; }
            private set {  workStatus= value; }
        }

        private WorkResultType workResult;
        public WorkResultType WorkResult
        {
            get { return workResult; }
            private set { workResult = value; }
        }

        /// <summary>
        /// Shared by all instances; NewID increments before returning, so the first call yields 1
        /// and the second yields 2.
        /// </summary>
        private static uint id = 0;
        public static uint NewID()
        {
            id++;
            return id;
        }

        /// <summary>
        /// Assigns through the private setters, so outside code cannot change the values after
        /// construction.
        /// </summary>
        private void init(uint id, string text, WorkType work, WorkStatusType workStatus, WorkResultType workResult) {
            this.ID = id;
            this.Text = text;
            this.Work = work;
            this.WorkStatus = workStatus;
            this.WorkResult = workResult;
        }

        /// <summary>
        /// The id is stored as given and is not checked against NewID.
        /// </summary>
        public ProgressEventArgs(uint id, string text, WorkType work,
            WorkStatusType workStatus, WorkResultType workResult) : base()
        {
            init(id, text, work, workStatus, workResult);
        }
    }

}
