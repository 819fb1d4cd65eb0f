/*
 * These tests cover saved items: tools, macros and machine definitions written to and reread from
 * files, the naming of new items, unreadable files, limits on axes, and the deletion of a selected
 * definition. They also cover running a macro on the connected machine and the discard prompt of
 * an edit form. Every file lives in a temporary folder of the test's own.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using zenveDor;
using zenveDor.Controls;

public class SaveableItemsTests : Connected
{
  /// <summary>
  /// 10000 steps an inch is about 393.7 steps a mm.
  /// </summary>
  const double StepsPerMm = 10000 / 25.4;
  /// <summary>
  /// xUnit creates a new instance for each test, so each test gets its own empty folder.
  /// </summary>
  string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

  [Fact]
  public void ToolsMacrosAndDefinitionsAreKeptInTheirFiles()
  {
    var tools = new ToolDefinitionsCollection(folder + "/tool_definitions.dat");
    var tool = (ToolDefinition)tools.createNewItem();
    tool.LengthOffset = "2 in";
    tools[tool.Name] = tool;
    tools.writeToFile();
    var macros = new MacrosCollection(folder + "/macros.dat");
    var macro = (Macro)macros.createNewItem();
    macro.Steps = new[] { new MacroStep() };
    macro.Steps[0].X = "1 mm";
    macros[macro.Name] = macro;
    macros.writeToFile();
    var definitions = new MachineDefinitionsCollection(folder + "/machine_definitions.dat");
    var definition = (MachineDefinition)definitions.createNewItem();
    definition.Axes = new[] { new Axis("X"), new Axis("Y"), new Axis("Z"), new Axis("A") };
    definitions[definition.Name] = definition;
    definitions.writeToFile();

    // Each check reads through a new collection on the same FileName, so it passes only if the
    // value reached the file.
    Assert.Equal("2 in", ((ToolDefinition)new ToolDefinitionsCollection(tools.FileName)[tool.Name]).LengthOffset);
    Assert.Equal("1 mm", ((Macro)new MacrosCollection(macros.FileName)[macro.Name]).Steps[0].X);
    var read = new MachineDefinitionsCollection(definitions.FileName);
    Assert.Equal(4, ((MachineDefinition)read[definition.Name]).Axes.Length);
    Assert.NotNull(read.FactorySettings);
  }

  [Fact]
  public void AMacroMovesByThenWaitsThenMovesTo()
  {
    machine.IsHomeMonitored = false;
    // Coordinates are zeroed first so that the absolute move is measured from the same origin as
    // the relative one.
    machine.Commands.Jog.ZeroCoordinates();
    var macro = new Macro();
    macro.Steps = new[] { new MacroStep(), new MacroStep(), new MacroStep() };
    macro.Steps[0].Action = MacroActionEnum.RelativeMove;
    macro.Steps[0].Y = "0.5 mm";
    macro.Steps[1].Action = MacroActionEnum.Delay;
    macro.Steps[1].Time = "0.2 s";
    macro.Steps[2].Action = MacroActionEnum.AbsoluteMove;
    macro.Steps[2].X = "-1 mm";
    macro.Steps[2].Z = "0.01 in";
    waitUntil(() => machine.Status.IsMachineReady);
    DateTime start = DateTime.Now;
    machine.runMacro(macro);
    waitUntil(() => !machine.IsMacroRunning);
    Assert.True(DateTime.Now - start > TimeSpan.FromSeconds(0.2));
    machine.refreshStatusAndRaiseEvent();
    // Y keeps its relative 0.5 mm because the absolute step names only X and Z. The (int) casts
    // truncate: X -1 mm gives -393, Y 0.5 mm gives 196, and Z 0.01 in gives 100 steps.
    Assert.Equal(new[] { (int)(-1 * StepsPerMm), (int)(0.5 * StepsPerMm), 100 }, new[] { steps(0), steps(1), steps(2) });
  }

  [Fact]
  public void AnEditFormClosedUnsavedAsksFirstAfterAnotherWasSaved()
  {
    var box = new ToolsComboBox(machine, new ToolDefinitionsCollection(folder + "/tool_definitions.dat"));
    ControlTests.clickMenuItem(box, "Create new tool");
    // The Save button is found by the edit form's layout: the form's first control, then that
    // control's second child, then among its buttons.
    Application.OpenForms.Cast<Form>().Last().Controls[0].Controls[1].Controls.Cast<Button>().First(b => b.Text == "Save").PerformClick();
    ControlTests.clickMenuItem(box, "Edit");
    Form edit = Application.OpenForms.Cast<Form>().Last();
    string asked = null;
    // edit.Close only returns after the prompt is gone, so a timer running in the prompt's message
    // loop records the prompt's title and closes it.
    var answer = new Timer { Interval = 50, Enabled = true };
    answer.Tick += delegate {
      Form prompt = Application.OpenForms.Cast<Form>().LastOrDefault(f => f != edit && f.Text == "Discard Changes?");
      if (prompt != null) {
        asked = prompt.Text;
        prompt.Close();
      }
    };
    edit.Close();
    answer.Dispose();
    Assert.Equal("Discard Changes?", asked);
    // Closing the prompt without discarding keeps the edit form open.
    Assert.True(edit.Visible);
    edit.Dispose();
  }

  [Fact]
  public void ANewItemIsNamedWithTheFirstNumberNotInUse()
  {
    var macros = new MacrosCollection(folder + "/macros.dat");
    SaveableItem first = macros.createNewItem();
    Assert.Equal("New Macro 1", first.Name);
    // createNewItem does not store the item, so the name stays at 1 until the first item is added.
    // After that the next free number is 2.
    Assert.Equal("New Macro 1", macros.createNewItem().Name);
    macros[first.Name] = first;
    Assert.Equal("New Macro 2", macros.createNewItem().Name);
    // New tools are named by the bare number.
    Assert.Equal("1", new ToolDefinitionsCollection(folder + "/tools.dat").createNewItem().Name);
  }

  [Fact]
  public void AFileThatCannotBeReadLeavesOnlyTheFactorySettings()
  {
    File.WriteAllText(folder + "/bad.dat", "not a collection");
    var definitions = new MachineDefinitionsCollection(folder + "/bad.dat");
    // An unreadable file still leaves the factory definition, while macros have no default, so
    // their list is empty.
    Assert.Equal(new[] { "Factory Settings" }, definitions.Names);
    Assert.Empty(new MacrosCollection(folder + "/bad.dat").Names);
  }

  [Fact]
  public void AMachineDefinitionHasOneToSixUniquelyNamedAxes()
  {
    var definition = new MachineDefinition();
    Assert.Throws<ArgumentOutOfRangeException>(() => definition.Axes = new Axis[0]);
    Assert.Throws<ArgumentOutOfRangeException>(() => definition.Axes = new[] { "X", "Y", "Z", "A", "B", "C", "D" }.Select(n => new Axis(n)).ToArray());
    Assert.Throws<ArgumentOutOfRangeException>(() => definition.Axes = new[] { new Axis("X"), new Axis("X") });
    // Each rejected assignment leaves the default three axes in place.
    Assert.Equal(3, definition.Axes.Length);
  }

  [Fact]
  public void DeletingTheSelectedDefinitionLeavesTheMachineOnTheFactorySettings()
  {
    var definitions = new MachineDefinitionsCollection(folder + "/machine_definitions.dat");
    var definition = (MachineDefinition)definitions.createNewItem();
    definitions[definition.Name] = definition;
    var box = new MachineDefinitionComboBox(machine, definitions, definitions.FactorySettings);
    box.SelectedItem = definition.Name;
    Assert.Same(definition, machine.Definition);
    // Deleting the selected definition moves both the machine and the combo box back to the
    // factory settings.
    definition.delete();
    Assert.Same(definitions.FactorySettings, machine.Definition);
    Assert.Equal("Factory Settings", box.SelectedItem);
  }
}
