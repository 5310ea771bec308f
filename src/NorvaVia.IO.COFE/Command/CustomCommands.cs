/*
 * Keeps a shared, lock-guarded table from command names to CommandInfo, looked up through a string
 * extension method. CustomCommandWork pairs a command's icon, caption and hint, taken directly or
 * from a CommandInfo, with the action to run.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO.Tools;
using System.Windows.Forms;

namespace NorvaVia.IO.COFE.Command {
  public static class CustomCommands {
    /// <summary>
    /// Starts with a "Separator" entry, so that name is taken before any Register call.
    /// </summary>
    private static Dictionary<string, CommandInfo> commandInfoDic = new Dictionary<string, CommandInfo>() {
            {"Separator", new CommandInfo()},
        };

    public static void Register(string command, CommandInfo commandInfo) {
      lock (commandInfoDic) {
        // Duplicate names are ignored, so the first registration for a name wins.
        if (!commandInfoDic.ContainsKey(command))
          commandInfoDic.Add(command, commandInfo);
      }
    }

    public static CommandInfo GetCommandInfo(this string commandType) {
      lock (commandInfoDic) {
        if (commandInfoDic.ContainsKey(commandType))
          return commandInfoDic[commandType];
      }
      // An unknown name gives a new CommandInfo rather than null, and each miss creates another
      // instance.
      return new CommandInfo();
    }
  }

  //Used to store work from names like "Copy" with additional properties
  public class CustomCommandWork      {
        public Bitmap Icon {
            get;
            private set;
        }

        public string Caption {
            get;
            private set;
        }

        public string Hint {
            get;
            private set;
        }

        public Action<IWork> ExecuteAction {
            get;
            private set;
        }
        public CustomCommandWork(
            Bitmap icon,
            string caption, string hint,
            Action<IWork> executeAction) {
            this.Icon = icon;
            this.Caption = caption;
            this.Hint = hint;
            this.ExecuteAction = executeAction;
        }
        /// <summary>
        /// Reads icon, caption and hint from cmdInfo once, so later reassignments on cmdInfo do not
        /// reach this object.
        /// </summary>
        public CustomCommandWork(
            CommandInfo cmdInfo,
            Action<IWork> executeAction) {
            this.Icon = cmdInfo.GetIcon();
            this.Caption = cmdInfo.Caption;
            this.Hint = cmdInfo.Hint;
            this.ExecuteAction = executeAction;
        }
    }
}
