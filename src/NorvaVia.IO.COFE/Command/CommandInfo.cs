using System.Drawing;
using System.IO.Tools;

namespace NorvaVia.IO.COFE.Command {
  /// <summary>
  /// Caption, hint and icon of a command. The icon is a file embedded in this library under the
  /// name "NorvaVia.IO.COFE." + iconFile; without an icon file GetIcon gives null.
  /// </summary>
  public class CommandInfo {
    private string iconFile;

    public string Caption { get; private set; }
    public string Hint { get; private set; }

    public CommandInfo() : this("") { }
    public CommandInfo(string caption) : this(caption, "", null) { }
    public CommandInfo(string caption, string hint, string iconFile) {
      this.Caption = caption;
      this.Hint = hint;
      this.iconFile = iconFile;
    }

    public Bitmap GetIcon() {
      if (iconFile == null) return null;
      return new Bitmap(IOTools.LoadEmbeddedResource(typeof(CommandInfo).Assembly, "NorvaVia.IO.COFE", iconFile));
    }
  }
}
