/*
 * Keeps a shared list of user-defined open-with entries and feeds the matching ones into the
 * open-with view model's query. Each entry pairs a file mask with a command and a description. The
 * list starts with two sample entries, grows and shrinks through AddNew and Remove, and Save and
 * Load write and read it as an XML file under Constants.CofeDir.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using NorvaVia.IO.COFE.UserControls.ViewModel;
using NorvaVia.UserControls;
using System.IO.Tools;

namespace Explorer
{
    public class UserOpenWithInfo
    {
        private string appliedExtensions;
        private string openCommand;
        private string description;

        public string AppliedExtensions
        {
            get { return appliedExtensions; }
            set { appliedExtensions = value; }
        }


        public string OpenCommand
        {
            get { return openCommand; }
            set { openCommand = value; }
        }


        public string Description
        {
            get { return description; }
            set { description = value; }
        }

         
    }

    public static class UserOpenWithInfoHandler
    {
        /// <summary>
        /// The list object itself is also the lock used by HandleQueryOpenWithInfo, AddNew and
        /// Remove.
        /// </summary>
        public static ObservableCollection<UserOpenWithInfo> UserOpenWithInfoList = new ObservableCollection<UserOpenWithInfo>()
        {
            new UserOpenWithInfo() {AppliedExtensions="*", OpenCommand="C:\\Windows\\notepad.exe", Description="UserTest" },
            new UserOpenWithInfo() {AppliedExtensions="*", OpenCommand="C:\\Windows\\notepad.exe", Description="UserTest2" }
        };

        private static string storeFilePath = Path.Combine(Constants.CofeDir, "UserOpenwithInfo.xml");

        /// <summary>
        /// Because the class has a static constructor, the subscription happens on the first access
        /// to any of its static members; until then nothing is offered.
        /// </summary>
        static UserOpenWithInfoHandler()
        {
            OpenWithViewModel.OnQueryOpenWithInfo += new EventHandler<QueryOpenWithInfoEventArgs>(HandleQueryOpenWithInfo);
        }

        public static void HandleQueryOpenWithInfo(object sender, QueryOpenWithInfoEventArgs e)
        {
            lock (UserOpenWithInfoList)
            {
                // Every entry whose AppliedExtensions matches the file's Name under
                // IOTools.MatchFileMasks adds one OpenWithInfo, in list order.
                foreach (UserOpenWithInfo info in UserOpenWithInfoList)
                {
                    if (IOTools.MatchFileMasks(e.FileInfo.Name, info.AppliedExtensions))
                        e.ReturnList.Add(new OpenWithInfo() { Description = info.Description, OpenCommand = info.OpenCommand });
                }
            }
        }

        public static void Save()
        {
            SerializeHelper.Write(UserOpenWithInfoList, storeFilePath);
        }

        public static void Load()
        {
            // Passed by ref, so the read can replace the list object itself.
            SerializeHelper.Read(storeFilePath, ref UserOpenWithInfoList);
        }


        public static void AddNew(string extensions)
        {
            lock (UserOpenWithInfoList)
            {
                // New entries start with Notepad as the command and a generic description for the
                // user to edit.
                UserOpenWithInfoList.Add(new UserOpenWithInfo() { AppliedExtensions = extensions, OpenCommand = "C:\\Windows\\notepad.exe", Description = "New Item" });
            }
        }
        public static void Remove(UserOpenWithInfo item)
        {
            lock (UserOpenWithInfoList)
            {
                UserOpenWithInfoList.Remove(item);
            }
        }
    }
}
