// Stand-in for gcodecompiler.exe, the outside G-code compiler that GCodeCompiler runs as
// `gcodecompiler -ini zenvedor.ini "file"`; it can't be had here. It reads [TRAJ] COORDINATES and each
// [AXIS_n] MAX_VELOCITY from the ini file and interprets G0, G1 (with F in units a minute), G20, G21,
// M3, M5, T with M6 and comments. It prints a preamble line, "BEGIN MOTION ", the position of every
// axis in mm at each 1 ms tick of the moves, "SPINDLE ON ", "SPINDLE OFF ", "TOOLCHANGE n", and
// "motion id N" after source line N; on a word it can't take, "ERROR line N: ..." and exit code 1.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

class GCodeCompilerStandIn {
  static StreamWriter output = new StreamWriter(Console.OpenStandardOutput());

  static int Main(string[] args) {
    // Numbers are read and written with a period, whatever the user's culture, as a C program does.
    System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
    int iniIndex = Array.IndexOf(args, "-ini");
    string[] ini = File.ReadAllLines(args[iniIndex + 1]);
    string source = args.Where((a, i) => i != iniIndex && i != iniIndex + 1).Last();
    string[] names = iniValue(ini, "TRAJ", "COORDINATES").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
    double[] maxVelocity = names.Select((n, i) => double.Parse(iniValue(ini, "AXIS_" + i, "MAX_VELOCITY"))).ToArray();
    output.WriteLine("gcodecompiler stand-in: " + source);
    output.WriteLine("BEGIN MOTION ");
    string[] lines = File.ReadAllLines(source);
    double[] position = new double[names.Length];
    double unit = 1, feed = 0;
    bool rapid = true;
    int tool = 0;
    for (int lineNumber = 1; lineNumber <= lines.Length; lineNumber++) {
      string text = Regex.Replace(lines[lineNumber - 1], @"\(.*?\)|;.*", "");
      MatchCollection words = Regex.Matches(text, @"([A-Za-z])\s*([-+]?(\d+\.?\d*|\.\d+))");
      string rest = Regex.Replace(text, @"([A-Za-z])\s*([-+]?(\d+\.?\d*|\.\d+))|\s", "");
      if (rest != "")
        return error(lineNumber, "cannot read \"" + rest + "\"");
      double?[] given = new double?[names.Length];
      bool toolChange = false;
      string spindle = null;
      foreach (Match word in words) {
        char letter = char.ToUpper(word.Groups[1].Value[0]);
        double value = double.Parse(word.Groups[2].Value, System.Globalization.CultureInfo.InvariantCulture);
        int axis = Array.FindIndex(names, n => n.Equals(letter.ToString(), StringComparison.OrdinalIgnoreCase));
        if (letter == 'G' && (value == 0 || value == 1))
          rapid = value == 0;
        else if (letter == 'G' && (value == 20 || value == 21))
          unit = value == 20 ? 25.4 : 1;
        else if (letter == 'M' && (value == 3 || value == 5))
          spindle = value == 3 ? "SPINDLE ON " : "SPINDLE OFF ";
        else if (letter == 'M' && value == 6)
          toolChange = true;
        else if (letter == 'T')
          tool = (int)value;
        else if (letter == 'F')
          feed = value;
        else if (axis >= 0)
          given[axis] = value;
        else
          return error(lineNumber, "unknown word " + word.Value);
      }
      // Coordinates are taken in the line's units once the whole line is read, so G20 or G21 on
      // the same line applies to them.
      double[] target = position.Select((p, i) => given[i] * unit ?? p).ToArray();
      bool move = given.Any(g => g != null);
      if (toolChange)
        output.WriteLine("TOOLCHANGE " + tool);
      if (spindle != null)
        output.WriteLine(spindle);
      if (move && !rapid && feed <= 0)
        return error(lineNumber, "G1 without a feed rate");
      if (move)
        moveTo(position, target, maxVelocity, rapid ? double.MaxValue : feed * unit / 60);
      output.WriteLine("motion id " + lineNumber);
    }
    output.Flush();
    return 0;
  }

  // The value of "key = value" in the [section] of the ini file's lines.
  static string iniValue(string[] ini, string section, string key) {
    string current = null;
    foreach (string line in ini) {
      Match match = Regex.Match(line, @"^\s*\[(.*)\]|^\s*([^=]*?)\s*=\s*(.*?)\s*$");
      if (match.Groups[1].Success)
        current = match.Groups[1].Value;
      else if (current == section && match.Groups[2].Value == key)
        return match.Groups[3].Value;
    }
    throw new InvalidDataException("no " + key + " in [" + section + "]");
  }

  static int error(int lineNumber, string message) {
    output.WriteLine("ERROR line {0}: {1}", lineNumber, message);
    output.Flush();
    return 1;
  }

  // A straight move at the speed asked for, slowed so that no axis passes its MAX_VELOCITY.
  static void moveTo(double[] position, double[] target, double[] maxVelocity, double speed) {
    double distance = Math.Sqrt(position.Select((p, i) => Math.Pow(target[i] - p, 2)).Sum());
    if (distance == 0)
      return;
    for (int i = 0; i < position.Length; i++)
      if (target[i] != position[i])
        speed = Math.Min(speed, maxVelocity[i] * distance / Math.Abs(target[i] - position[i]));
    int ticks = (int)Math.Ceiling(distance / speed * 1000);
    double[] start = (double[])position.Clone();
    for (int tick = 1; tick <= ticks; tick++) {
      for (int i = 0; i < position.Length; i++) {
        position[i] = start[i] + (target[i] - start[i]) * tick / ticks;
        output.Write(position[i].ToString("0.######") + " ");
      }
      output.WriteLine();
    }
  }
}
