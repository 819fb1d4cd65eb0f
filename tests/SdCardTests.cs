using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Xunit;
using zenveDor;
using zenveDor.SdCard;

public class SdCardTests : Connected
{
  /// <summary>
  /// 10000 steps per inch given per millimetre, about 393.70.
  /// </summary>
  const double StepsPerMm = 10000 / 25.4;

  /// <summary>
  /// GCodeCompiler runs the G-code compiler from gcodecompiler/ beside the program, in
  /// Application.StartupPath, which under dotnet test is the test host's folder: the part is compiled
  /// and run by this assembly run as a program, whose folder holds gcodecompiler/.
  /// </summary>
  [Fact]
  public void APartIsCompiledOntoTheCardAndRunFromThePartLocation()
  {
    // CodeBase is a URI, so LocalPath turns it into a file path. The path is quoted so that a
    // space in it stays one argument.
    var start = new ProcessStartInfo("mono", "\"" + new Uri(GetType().Assembly.CodeBase).LocalPath + "\"");
    start.UseShellExecute = false;
    // The exception that Main prints is read back here and becomes the assertion message.
    start.RedirectStandardOutput = true;
    using (Process process = Process.Start(start)) {
      // A run that passes 60 s is killed, so the assertion fails instead of the test hanging.
      if (!process.WaitForExit(60000))
        process.Kill();
      Assert.True(process.HasExited && process.ExitCode == 0, process.StandardOutput.ReadToEnd());
    }
  }

  /// <summary>
  /// A failure ends the process, with any dialog that a failed compile left open. The program runs
  /// in a culture that writes a comma for the decimal point.
  /// </summary>
  static void Main()
  {
    // Setting both the current thread and the default for new threads means worker threads also
    // format and parse with a comma decimal separator.
    CultureInfo.DefaultThreadCurrentCulture = Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
    using (var test = new SdCardTests()) {
      try {
        test.compileAndRun();
      }
      catch (Exception e) {
        Console.WriteLine(e);
        Environment.Exit(1);
      }
    }
  }

  void compileAndRun()
  {
    machine.IsHomeMonitored = false;
    machine.eraseSdCard();
    waitUntil(() => machine.Status.IsSdCardReadyForCompile);
    string file = Path.GetTempFileName();
    // The net move traced below is X 0, Y +1 mm and Z -0.05 in. The first line is in millimetres.
    // From the second line on the moves are in inches, because G20 stays in force for the third
    // line as well.
    File.WriteAllLines(file, new[] { "G21 G1 X2 Y1 F600", "G20 M3 G0 X0.1 Z-0.05 (in inches)", "M5 G1 X0 F10" });
    // The second compile of the part counts its steps from its own origin again, and runs the
    // compiler in its own window.
    for (int compile = 0; compile < 2; compile++) {
      // Debug is on only for the second compile.
      machine.DebugEnabled = compile == 1;
      machine.Commands.CompileToSdCard.CompileToSDCard(file);
      // Both conditions are awaited: the compile job has ended and the card reads back as valid.
      waitUntil(() => !machine.Commands.CompileToSdCard.IsRunning && machine.Status.IsSdCardValid);
    }
    Assert.Equal(file + " 00:00:01", machine.Status.CompileStatisticsText);
    // The largest X is 0.1 in = 2.54 mm, from the second line, which beats the 2 mm of the first
    // line.
    Assert.Equal(0.1 * 25.4, machine.Axes[0].PartExtent.Max.Quantity, 6);
    // Step counters are recorded before the run because the run first moves to the part location.
    // Only the differences are checked.
    int[] start = { steps(0), steps(1), steps(2) };
    machine.Commands.RunSdCard.MoveToPartAndRun();
    waitUntil(() => machine.Commands.RunSdCard.IsRunning);
    // While RunSdCard is running and no alert of higher priority holds, Alerts shows this text.
    Assert.Equal("Running part file", machine.Alerts.Text);
    waitUntil(() => !machine.Commands.RunSdCard.IsRunning);
    // One step of slack either way. Y: 1 mm is 393.70 steps, and (int) gives 393, so the range is
    // 392..394. Z: -0.05 in × 10000 step/in = -500.
    Assert.InRange(steps(0) - start[0], -1, 1);
    Assert.InRange(steps(1) - start[1], (int)StepsPerMm - 1, (int)StepsPerMm + 1);
    Assert.InRange(steps(2) - start[2], -501, -499);
  }

  [Fact]
  public void TheStepCompilerCarriesTheFractionOfAStepIntoTheNextTick()
  {
    var compiler = new StepCompiler();
    short[] velRegs = new[] { 0.4, 0.8, 1.2, 2.9, 1.5, -0.2 }
      .Select(position => { compiler.moveTo(position); return compiler.VelReg; }).ToArray();
    // The expected VelReg is checked after each moveTo in turn, so each value depends on the moves
    // before it.
    Assert.Equal(new short[] { 0, 0, 1, 1, 0, -2 }, velRegs);
  }

  [Fact]
  public void ThePartHeaderReadsBackAndAnAllZeroHeaderDoesNot()
  {
    var written = new PartFile(machine);
    Extent[] extents = { new Extent(), new Extent(), new Extent() };
    // Only the second extent gets a value, so the check on readExtents[1] shows that each axis
    // lands in its own slot.
    extents[1].includeMm(-2.5);
    written.Extents = extents;
    written.MachiningTime = new TimeSpan(0, 1, 30);
    var read = new PartFile(machine);
    Extent[] readExtents = { new Extent(), new Extent(), new Extent() };
    // fromBuffer fills the Extent objects already set on the reader, which is why readExtents is
    // checked afterwards.
    read.Extents = readExtents;
    read.fromBuffer(written.asBuffer());
    Assert.Equal(new TimeSpan(0, 1, 30), read.MachiningTime);
    Assert.Equal(-2.5, readExtents[1].Min.Quantity);
    // An all-zero header must be refused with some exception rather than read as a part.
    Assert.ThrowsAny<Exception>(() => read.fromBuffer(written.headerBufferWithZeros()));
  }

  [Fact]
  public void TheCompilersOutputLinesBecomePositionsSpindleProgressAndErrors()
  {
    var compiler = new GCodeCompiler(machine, "part.ngc", false);
    // Five output lines: a position in mm, spindle on, a tool change, a motion id and an error.
    string lines = "1 -0.5 2 \nSPINDLE ON \nTOOLCHANGE 2\nmotion id 2\nERROR line 3: unknown word Q1\n";
    set(compiler, "output", new StreamReader(new MemoryStream(Encoding.ASCII.GetBytes(lines))));
    set(compiler, "doubleExtentsMin", new double[3]);
    set(compiler, "doubleExtentsMax", new double[3]);
    set(compiler, "totalNumberOfSourceLines", 4);
    var position = (CompilerPositionOutput)nextOutput(compiler);
    // Each millimetre value is scaled by StepsPerMm, e.g. -0.5 becomes about -196.85.
    Assert.Equal(new[] { StepsPerMm, -0.5 * StepsPerMm, 2 * StepsPerMm }, position.positions);
    Assert.True(((CompilerSpindleOutput)nextOutput(compiler)).onOff);
    // The third output is a Nop, and by then the motion id line has been read, as the 50 percent
    // shows.
    Assert.Equal(CompilerOutputEnum.Nop, nextOutput(compiler).Type);
    Assert.Equal(50, compiler.percentComplete);
    // MethodInfo.Invoke wraps the thrown exception, so the real message is on InnerException, with
    // "compile " in front of the line text.
    var error = Assert.Throws<TargetInvocationException>(() => nextOutput(compiler));
    Assert.Equal("compile ERROR line 3: unknown word Q1", error.InnerException.Message);
  }

  static void set(object target, string field, object value)
  {
    // Sets a private instance field by name, bypassing the compiler's own setup.
    target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
  }

  static CompilerOutput nextOutput(GCodeCompiler compiler)
  {
    // The out parameter is passed as a one-element array. Invoke writes the value it returns
    // there.
    object[] arguments = { null };
    Assert.True((bool)typeof(GCodeCompiler).GetMethod("getCompilerOutput", BindingFlags.NonPublic | BindingFlags.Instance)
      .Invoke(compiler, arguments));
    return (CompilerOutput)arguments[0];
  }
}
