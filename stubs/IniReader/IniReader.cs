// Stand-in for Org.Mentalis.Files.IniReader, the outside INI writer that GCodeCompiler uses to write
// the G-code compiler's zenvedor.ini; it can't be had here. It has the members that GCodeCompiler
// calls and hands the work on to the ini-parser-netstandard package: each Write stores the key in the
// current section and writes the file at once.
using System.IO;
using IniParser;
using IniParser.Model;

namespace Org.Mentalis.Files {
  public class IniReader {
    string fileName;
    FileIniDataParser parser = new FileIniDataParser();
    IniData data;

    public IniReader(string file) {
      fileName = file;
      data = File.Exists(file) ? parser.ReadFile(file) : new IniData();
    }

    public string Section { get; set; }

    public void Write(string key, string value) {
      data[Section][key] = value;
      parser.WriteFile(fileName, data);
    }

    public void Write(string key, int value) {
      Write(key, value.ToString());
    }
  }
}
