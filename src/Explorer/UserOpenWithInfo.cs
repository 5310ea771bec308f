/*
 * Stores user-defined open-with entries, each pairing file masks with a command and a description,
 * in one shared observable list. The list is saved to and loaded from an XML file in the COFE
 * directory. The static constructor subscribes to the open-with query event the first time the
 * handler class is used. From then on, each query appends an entry for every item whose masks
 * match the queried file name. Changes and queries lock the list object.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Tools;
using System.Windows;
using System.Windows.Threading;
using NorvaVia.UserControls;
using NorvaVia.IO.COFE;

namespace Explorer
{
    public class UserOpenWithInfo
    {
        /// <summary>
        /// Holds a file mask string that IOTools.MatchFileMasks tests against the file name.
        /// </summary>
        public string AppliedExtensions { get; set; }
        public string OpenCommand { get; set; }
        public string Description { get; set; }
    }
    public static class UserOpenWithInfoHandler
    {
        public static ObservableCollection<UserOpenWithInfo> UserOpenWithInfoList = new ObservableCollection<UserOpenWithInfo>();
        static string storeFilePath = Path.Combine(Constants.CofeDir, "UserOpenwithInfo.xml");
        static UserOpenWithInfoHandler()
        {
            NorvaVia.IO.COFE.UserControls.ViewModel.OpenWithViewModel.OnQueryOpenWithInfo += new EventHandler<NorvaVia.IO.COFE.UserControls.ViewModel.QueryOpenWithInfoEventArgs>(HandleQueryOpenWithInfo);
            
        }
        public static void HandleQueryOpenWithInfo(object sender, NorvaVia.IO.COFE.UserControls.ViewModel.QueryOpenWithInfoEventArgs e)
        
        {
            // Locks the same object that AddNew and Remove lock, so a query never walks the list
            // while it is being changed through them.
            lock (UserOpenWithInfoList)
            {
                
                foreach (UserOpenWithInfo item in UserOpenWithInfoList)
                    if (IOTools.MatchFileMasks(e.FileInfo.Name, item.AppliedExtensions))
                        e.ReturnList.Add(new OpenWithInfo() { Description = item.Description, OpenCommand = item.OpenCommand });
            }
        }
        public static void Save()
        {
            SerializeHelper.Write<ObservableCollection<UserOpenWithInfo>>(UserOpenWithInfoList, storeFilePath);
        }
        public static void Load()
        {
            // Passed by ref, so reading can assign a new collection to the field rather than fill
            // the existing one.
            SerializeHelper.Read(storeFilePath, ref UserOpenWithInfoList);
        }
        public static void AddNew(string extensions)
        {
            lock (UserOpenWithInfoList)
                UserOpenWithInfoList.Add(new UserOpenWithInfo() { AppliedExtensions = extensions, OpenCommand = @"C:\Windows\notepad.exe", Description = "New Item" });
        }
        public static void Remove(UserOpenWithInfo item)
        {
            lock (UserOpenWithInfoList)
                UserOpenWithInfoList.Remove(item);
        }
    }
}
