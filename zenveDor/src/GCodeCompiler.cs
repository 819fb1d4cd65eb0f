/*
 * Runs an external G-code compiler process on a part file and turns its text output into velocity
 * commands written to the SD card. A background thread calls open, which writes the compiler's ini
 * file from the machine definition, starts the process and skips output up to the motion section.
 * The thread then pulls parsed lines one at a time through getCompilerOutput and feeds each
 * position to the axes. close runs last in every case, killing the process, closing the card
 * writer, optionally writing the part header and handing the collected extents to the axes.
 * Progress, stop requests and completion pass between threads through volatile fields.
 */
using System;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Threading;
using Org.Mentalis.Files;
using zenveDor.SdCard;


namespace zenveDor
{
  internal class GCodeCompiler
  {
    private Thread compileThread;
    private string fileName;
    private bool debug;

    private DateTime compileStartTime;
    private int motionIdCompleted;
    private int totalNumberOfSourceLines;
    private SdCardMotionWriter sdCardWriter;
    /// <summary>
    /// Running per-axis range of compiled positions in millimetres, filled in getCompilerOutput;
    /// both arrays start zero-filled, so each range always includes 0.
    /// </summary>
    private double[]          doubleExtentsMax;
    private double[]          doubleExtentsMin;
    /// <summary>
    /// One Extent per axis, indexed by axis id, built from the two arrays above once compiling
    /// ends.
    /// </summary>
    private Extent[] extents;

    private Machine machine;
    private System.Diagnostics.Process process;
    private StreamReader output;

    /// <summary>
    /// These are written by the compile thread and read from other threads, hence volatile;
    /// requestStop is checked once per compiler command.
    /// </summary>
    internal volatile int percentComplete;
    internal volatile bool requestStop;
    internal volatile bool done;

    private void InitializeComponent()
    {
      this.process = new System.Diagnostics.Process();
      this.process.StartInfo.CreateNoWindow = true;
      this.process.StartInfo.Domain = "";
      this.process.StartInfo.FileName = Application.StartupPath + "\\" + "gcodecompiler\\gcodecompiler.exe";
      this.process.StartInfo.LoadUserProfile = false;
      this.process.StartInfo.Password = null;
      this.process.StartInfo.RedirectStandardError = true;
      this.process.StartInfo.RedirectStandardInput = true;
      this.process.StartInfo.RedirectStandardOutput = true;
      this.process.StartInfo.StandardErrorEncoding = null;
      this.process.StartInfo.StandardOutputEncoding = null;
      this.process.StartInfo.UserName = "";
      this.process.StartInfo.UseShellExecute = false;
      this.process.StartInfo.WorkingDirectory = Application.StartupPath + "\\" + "gcodecompiler";
    }

    /// <summary>
    /// Counts the source lines to give progress its denominator; the reader is closed even if
    /// reading throws.
    /// </summary>
    private int numberOfLinesInFile(string fileName)
    {
      int numberOfLines = 0;
      StreamReader sr = new StreamReader(fileName);
      try
      {
        while(! sr.EndOfStream)
        {
          sr.ReadLine();
          numberOfLines += 1;
        }
      }
      finally
      {
        sr.Close();
      }
      return numberOfLines;
    }
    
    internal GCodeCompiler(Machine setMachine, string setFileName, bool setDebug)
    {
      InitializeComponent();

      machine = setMachine;
      fileName = setFileName;
      debug = setDebug;
    }



    internal void updateStatus() {
      // Motion ids reported by the compiler are taken as progress through the source lines: id 50
      // of 200 lines gives 25, and the result is capped at 100.
      float fractionComplete = (float) motionIdCompleted / (float) totalNumberOfSourceLines * 100 ;
      percentComplete      = Math.Min((int) fractionComplete, 100);
    }

    /// <summary>
    /// Writes the ini the compiler reads at launch; decimals use the invariant culture so they stay
    /// dot-separated in any locale, and COORDINATES lists axis names each followed by a space, e.g.
    /// "X Y Z ".
    /// </summary>
    private void writeIniFile()
    {
      IniReader ini = new IniReader(Application.StartupPath + "\\gcodecompiler\\zenvedor.ini");
      ini.Section = "EMC";
      ini.Write("MACHINE", "ZENVEDOR");
      ini.Write("DEBUG", "0x00000003");
      ini.Section = "EMCIO";
      ini.Write("TOOL_TABLE", "zenveDor.tbl");
      ini.Section = "EMCMOT";
      ini.Write("BASE_PERIOD", 1000000);
      ini.Write("SERVO_PERIOD", 1000000);
      ini.Write("TRAJ_PERIOD", 10000000);
      ini.Section = "RS274NGC";
      ini.Write("PARAMETER_FILE", "zenvedor.var");
      ini.Section = "TASK";
      ini.Write("CYCLE_TIME", -1);
      ini.Section = "TRAJ";
      ini.Write("AXES", machine.Axes.Length);
      StringBuilder sb = new StringBuilder();
      foreach (AxisState axis in machine.Axes)
      {
        sb.Append(axis.Definition.AxisName);
        sb.Append(" ");
      }
      ini.Write("COORDINATES", sb.ToString());
      ini.Write("LINEAR_UNITS", "1.0");
      ini.Write("ANGULAR_UNITS", "1.0");
      ini.Write("CYCLE_TIME", "0.001");
      ini.Write("DEFAULT_VELOCITY", 1);
      ini.Write("MAX_VELOCITY", machine.Definition.MaxVelocityInMmPerSec.ToString(CultureInfo.InvariantCulture));
      ini.Write("DEFAULT_ACCELERATION", 1);
      ini.Write("MAX_ACCELERATION", machine.Definition.MaxAccelerationInMmPerSecPerSec.ToString(CultureInfo.InvariantCulture));
      foreach (AxisState axis in machine.Axes)
      {
        // One section per axis, named by its id, e.g. AXIS_0.
        ini.Section = "AXIS_" + axis.Id;
        ini.Write("TYPE", "LINEAR");
        ini.Write("UNITS", "1.0");
        ini.Write("MAX_VELOCITY", ((double) axis.Definition.maxVelocity).ToString(CultureInfo.InvariantCulture));
        ini.Write("MAX_ACCELERATION", ((double) axis.Definition.maxAcceleration).ToString(CultureInfo.InvariantCulture));
        ini.Write("BACKLASH", "0.000");
      }
    }
    
    private void open(string fileName,
                      bool debug)
    {
      // The ini must exist before the process starts, since the compiler reads it at launch.
      writeIniFile();

      motionIdCompleted      = 0;
      totalNumberOfSourceLines = numberOfLinesInFile(fileName);
      // These arrays are indexed by axis.Id, so the ids must run from 0 to Length-1.
      extents = new Extent[machine.Axes.Length];
      doubleExtentsMax       = new double[machine.Axes.Length];
      doubleExtentsMin       = new double[machine.Axes.Length];
      foreach (AxisState axis in machine.Axes)
      {
        extents[axis.Id]     = new Extent();
        // Each part's steps count from its own origin, not from where the last part ended.
        axis.compilerRestart();
      }


      // The path is given to the compiler with forward slashes and in quotes, so spaces in it
      // survive.
      String unixFileName = fileName.Replace('\\', '/');
      process.StartInfo.Arguments = "-ini zenvedor.ini \"" + unixFileName + "\"";
      // In debug mode the compiler runs in its own window, where its errors show; its output is
      // always read, as the compile needs it.
      process.StartInfo.RedirectStandardError  = ! debug;
      process.StartInfo.RedirectStandardInput  = ! debug;
      process.StartInfo.RedirectStandardOutput = true;
      process.StartInfo.UseShellExecute        = false;
      process.StartInfo.CreateNoWindow         = ! debug;

      process.Start();
      // Standard error is drained so that a full pipe never blocks the compiler.
      if (! debug)
        process.BeginErrorReadLine();

      output = process.StandardOutput;

      string line = "";

      // Skips the compiler's preamble up to the marker line, trailing space included; if output
      // ends first, the loop just stops.
      while (! output.EndOfStream && line != "BEGIN MOTION ")
      {
        line = output.ReadLine();
      }
      
      sdCardWriter = new SdCardMotionWriter(machine.zenveDor);
 
    }

    internal void stop()
    {
      // Errors from Kill, such as the process exiting between the check and the kill, are ignored.
      if (process != null && ! process.HasExited) {
        try {
          process.Kill();
        } catch {}
      }
    }

    internal void close()
    {
      // Every failure here is swallowed so that done is always set; if open failed before the
      // writer existed, the null access lands in this catch.
      try
      {
        stop();

        sdCardWriter.close();

        // The part header is only built and written into the card's header blocks when
        // StoreProgram is set.
        if (machine.StoreProgram) {
          PartFile partFile      = new PartFile(machine);
          partFile.Extents       = extents;
          // The cast binds to synch before the division, so this is integer division: 12345 gives
          // 12 seconds.
          partFile.MachiningTime = new TimeSpan(0, 0, (int) sdCardWriter.synch / 1000 );
          partFile.CompileTime   = DateTime.Now - compileStartTime;
          machine.sdCard.writeHeader(partFile.asBuffer());
        }

        foreach(AxisState axis in machine.Axes)
        {
          axis.PartExtent = extents[axis.Id];
        }
      }
      catch {}
      done = true;
    }

    /// <summary>
    /// Reads lines until one yields a command and returns true with it. A line is first tried as a
    /// position: its words, one per axis id, parse as millimetres and are scaled to steps, so "1.5
    /// 2 0" at 100 steps per mm gives 150, 200, 0. If parsing fails, the line is matched against
    /// the keywords instead, and a line that matches none keeps the loop reading. An ERROR line
    /// throws; at end of output the exit code decides between throwing and returning false.
    /// </summary>
    private bool getCompilerOutput(out CompilerOutput command)
    {
      command                    = null;
      string err                 = null;
      
      while (err == null && ! output.EndOfStream && command == null)
      {
        string line = output.ReadLine();

        try {
          CompilerPositionOutput cpo = new CompilerPositionOutput();
          string[] words = line.Split(' ');
          cpo.positions = new double[machine.Axes.Length];
          foreach (AxisState axis in machine.Axes) {
            double posD              = double.Parse(words[axis.Id], CultureInfo.InvariantCulture);
            cpo.positions[axis.Id]   = posD * (double) axis.Definition.StepPerMm;

            doubleExtentsMin[axis.Id] = Math.Min(doubleExtentsMin[axis.Id], posD);
            doubleExtentsMax[axis.Id] = Math.Max(doubleExtentsMax[axis.Id], posD);
          }
          command = cpo;
          // command is now set, so continue ends the loop.
          continue;
        } catch (Exception) {}

        if (Regex.IsMatch(line, "^ERROR")) {
          err = line;
        }
        else if (line == "SPINDLE ON ") {
          CompilerSpindleOutput cso = new CompilerSpindleOutput();
          cso.onOff = true;
          command = cso;
        }
        else if (line == "SPINDLE OFF ") {
          CompilerSpindleOutput cso = new CompilerSpindleOutput();
          cso.onOff = false;
          command = cso;
        }
        else if (Regex.IsMatch(line, @"TOOLCHANGE (\d+)")) {
          Match m = Regex.Match(line, @"TOOLCHANGE (\d+)");
          int toolNumber = int.Parse(m.Groups[1].Captures[0].ToString());
        }
        else if (Regex.IsMatch(line, "motion.id", RegexOptions.IgnoreCase)) {
          // Any line mentioning a motion id yields a no-op command, even when no number is parsed;
          // id 0 leaves progress unchanged.
          Match m = Regex.Match(line, "motion id (\\d+)");
          if (m.Success) {
            int id = Int32.Parse(m.Groups[1].Captures[0].ToString());
            if (id != 0) {
              motionIdCompleted = id;
              updateStatus();
            }
          }
          command = new CompilerNopOutput();
        }
      }
      if (command != null) {
        return true;
      }
      if (err != null) {
        throw new ApplicationException(String.Format("compile {0}", err));
      }
      // Reached only after output ends; the exit code is there once the process has exited.
      process.WaitForExit();
      if (process.ExitCode != 0) {
        throw new ApplicationException("compile was not successful" );
      }
      return false;
    }

    internal void startCompileToSDCard()
    {
      // Compiling runs on its own thread; progress and completion are reported only through
      // percentComplete and done.
      compileThread = new Thread(compileToSDCardThreadStart);
      compileThread.Start();
    }

    private void compileToSDCardThreadStart()
    {
      try {
        // The status text starts as the file name, with its folders stripped by the greedy
        // pattern.
        machine.Status.CompileStatisticsText   =
          Regex.Replace(fileName, @".*\\", "");
        compileStartTime = DateTime.Now;
        // Counts still positions whose zero-velocity commands are held back until some axis moves
        // again.
        int waitingForNextCompilerOutput = 0;

        open(fileName, debug);
        CompilerOutput command;
        while (! requestStop && getCompilerOutput(out command))
        {
          if (command.Type == CompilerOutputEnum.Position)
          {
            CompilerPositionOutput cpo          = (CompilerPositionOutput) command;

            bool everyAxisIsStopped             = true;
            foreach (AxisState axis in machine.Axes) {
              axis.compilerMoveTo(cpo.positions[axis.Id]);
              everyAxisIsStopped               &= axis.VelReg == 0;
            }

            // Still positions are deferred: still, still, moving writes two zero-velocity commands
            // and then one velocity command, while still positions left at the end of output are
            // never written.
            if (everyAxisIsStopped) {
              waitingForNextCompilerOutput++;

            } else {
              for(int i = 0; i < waitingForNextCompilerOutput; i++) {
                sdCardWriter.addZeroVelocityCommand();
              }
              waitingForNextCompilerOutput = 0;
              sdCardWriter.addVelocityCommand(machine.Axes.VelRegs);
            }
          }
          else if (command.Type == CompilerOutputEnum.Spindle  &&
                   waitingForNextCompilerOutput > 0) {
            // A spindle command spends one held-back still position as a zero-velocity command,
            // and only when one is pending.
            waitingForNextCompilerOutput -= 1;
            sdCardWriter.addZeroVelocityCommand();
          }
        }

        //set out min and max
        for (int i = 0; i < machine.Axes.Length; i++)
        {
          // Each extent takes in both ends of the range seen for its axis.
          extents[i].includeMm(doubleExtentsMax[i]);
          extents[i].includeMm(doubleExtentsMin[i]);
        }

        percentComplete                        = 100;
        machine.Status.CompileStatisticsText +=
          " " + new TimeSpan(0, 0, (int) sdCardWriter.synch / 1000).ToString();
      }
      catch (Exception ex)
      {
        // Any failure is shown, logged and clears the status text; close still runs in finally.
        MessageBox.Show(ex.Message);
        machine.Log.add(ex);
        machine.Status.CompileStatisticsText = "";
      }
      finally
      {
        close();
      }
    }

  }

  /// <summary>
  /// Base of the parsed compiler lines; Type tells the compile loop which subclass to cast to.
  /// </summary>
  internal abstract class CompilerOutput {
    public abstract CompilerOutputEnum Type { get; }

    protected CompilerOutput()
    {
    }
  }

  internal class CompilerNopOutput : CompilerOutput {
    public override CompilerOutputEnum Type { get {
      return CompilerOutputEnum.Nop;
    }}
    public CompilerNopOutput()
    {
    }
  }

  internal class CompilerPositionOutput : CompilerOutput {
    public int      time;
    /// <summary>
    /// One value per axis id, already converted from millimetres to steps.
    /// </summary>
    public double[] positions;

    public override CompilerOutputEnum Type { get {
      return CompilerOutputEnum.Position;
    }}

    public CompilerPositionOutput() {}
  }

  internal class CompilerSpindleOutput : CompilerOutput {
    public bool     onOff;

    public override CompilerOutputEnum Type { get {
      return CompilerOutputEnum.Spindle;
    }}

    public CompilerSpindleOutput() {}
  }
}
