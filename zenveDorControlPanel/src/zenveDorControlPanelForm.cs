/*
 * Builds the main window of a machine control panel by pushing each new container onto a stack and
 * running a builder delegate while it is on top. The delegate's controls are attached to that
 * container, or to a table cell through the ColumnRow placeholder. Each control is wired to the
 * shared Machine through its StatusChanged and DefinitionChanged events. The sections whose
 * content depends on the machine definition are built through nowAndWhenDefinitionChanges, which
 * tears down and rebuilds their contents when the definition changes. InitializeComponent must
 * create the stack before any add overload runs, because every overload peeks or pushes it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections;

using zenveDor;
using zenveDor.Controls;

namespace zenveDorControlPanel
{
  /// <summary>
  /// Top-level window that holds the machine, its three definition collections and every control
  /// built from them.
  /// </summary>
  public class zenveDorControlPanelForm : Form
  {
    public zenveDorControlPanelForm ()
    {
      // The three data files are read from the folder of the running executable, so the form
      // depends on them sitting beside it.
      definitions = new MachineDefinitionsCollection (Application.StartupPath + "\\machine_definitions.dat");
      macros = new MacrosCollection (Application.StartupPath + "\\macros.dat");
      tools = new ToolDefinitionsCollection (Application.StartupPath + "\\tool_definitions.dat");

      // The machine starts from the factory settings of the definitions collection. The
      // constructed controls read its Definition for axis and output counts.
      machine = new Machine (definitions.FactorySettings);
      machine.IsHomeMonitored = false;

      // InitializeComponent needs machine, definitions, macros and tools to be assigned already,
      // since the builder methods pass them to controls.
      InitializeComponent ();
      // Nothing else raises StatusChanged while the machine is not enabled; this shows the controls
      // its status, and the alert menu its first items.
      machine.doAction (null, delegate { });

      // KeyPreview lets the form see key presses before the focused child control, so the debug
      // shortcut works wherever focus is.
      KeyPreview = true;
      KeyPress += (object sender, KeyPressEventArgs e) => {
        // The null check lets only one debug window be created from this field. The window hosts a
        // DebugControl bound to the same machine.
        if (e.KeyChar == (char)0x04 && debugForm == null) {
          debugForm = new Form ();
          DebugControl debugCtrl = new DebugControl (machine);
          debugCtrl.Dock = DockStyle.Fill;
          debugForm.Controls.Add (debugCtrl);
          debugForm.ClientSize = new Size (600, 600);
          debugForm.Show ();
        }
      };
      // Closing asks for confirmation. On OK the machine is emergency-stopped before the form goes
      // away, and on Cancel the close is aborted.
      FormClosing += (object sender, FormClosingEventArgs e) => {
        string caption = "Close zenveDor Control Panel?";
        if (MessageBox.Show (caption, caption, MessageBoxButtons.OKCancel) == DialogResult.OK)
          machine.doEStop ();
        else {
          e.Cancel = true;
        }
      };
    }


    #region disposal and control declaration

    /// <summary>
    /// Set the first time the debug key is pressed, and null until then.
    /// </summary>
    Form debugForm;

    MachineDefinitionsCollection definitions;
    Machine machine;
    MacrosCollection macros;
    ToolDefinitionsCollection tools;

    /// <summary>
    /// Build-time stack of containers. The top is the container that new controls are added to, and
    /// a definition rebuild pushes its section again.
    /// </summary>
    Stack<Control> buildStack;

    IContainer components;

    /// <summary>
    /// Walks a control tree depth-first in pre-order, yielding the root first and then each
    /// descendant. For a panel holding a group box with one label, it yields panel, group box,
    /// label.
    /// </summary>
    IEnumerable<Control> allControls (Control control)
    {
      yield return control;
      foreach (var c in control.Controls.Cast<Control> ()) {
        foreach (var d in allControls (c))
          yield return d;
      }
    }

    #endregion


    #region Helper methods
    /// <summary>
    /// Attaches the control to the current top of the stack, then makes it the top while d builds
    /// its children.
    /// </summary>
    private void pushControl (Control control, ActionHandler d)
    {
      add (control);
      basicPush (control, d);
    }

    /// <summary>
    /// Layout is suspended while children are added and resumed without an immediate layout pass.
    /// The final PerformLayout in InitializeComponent lays out the whole tree once. The push and
    /// pop must pair up, or later adds go to the wrong container.
    /// </summary>
    private void basicPush (Control control, ActionHandler d)
    {
      control.SuspendLayout ();
      buildStack.Push (control);
      d ();
      buildStack.Pop ();
      control.ResumeLayout (false);
    }

    /// <summary>
    /// Runs d once now, and again each time the machine definition changes, against the container
    /// that was on top of the stack at this call.
    /// </summary>
    private void nowAndWhenDefinitionChanges (ActionHandler d)
    {
      d ();

      // The top is captured now because the stack is empty outside the build, so the event handler
      // cannot peek it later.
      Control topOfStack = buildStack.Peek ();

      // Each call adds a new DefinitionChanged handler that stays subscribed for as long as the
      // machine raises the event.
      machine.DefinitionChanged += (object sender, EventArgs e) => {
        topOfStack.SuspendLayout ();

        // Controls whose type derives from one of the four machine control types have their Mp
        // dependencies removed before the controls themselves are disposed.
        foreach (Control control in allControls(topOfStack)) {
          if (control.GetType ().IsSubclassOf (typeof(MachineButton))) {
            ((MachineButton)control).Mp.RemoveDependencies ();
          }
          if (control.GetType ().IsSubclassOf (typeof(MachineComboBox))) {
            ((MachineComboBox)control).Mp.RemoveDependencies ();
          }
          if (control.GetType ().IsSubclassOf (typeof(MachineLabel))) {
            ((MachineLabel)control).Mp.RemoveDependencies ();
          }
          if (control.GetType ().IsSubclassOf (typeof(MachinePanel))) {
            ((MachinePanel)control).Mp.RemoveDependencies ();
          }
        }

        // Controls are removed and disposed only after their dependencies are released, then d
        // rebuilds the contents for the new definition.
        foreach (Control control in new ArrayList (topOfStack.Controls))
          control.Dispose ();
        // With the section emptied, it is pushed back onto the stack so that the add calls inside
        // d attach to it just as in the first build.
        topOfStack.Controls.Clear ();
        buildStack.Push (topOfStack);
        d ();
        buildStack.Pop ();
        // Unlike basicPush, layout resumes with a pass, because the form has already been laid out
        // and the rebuilt section must be laid out again.
        topOfStack.ResumeLayout (true);
      };
    }


    /// <summary>
    /// Callback that receives the placeholder for one table cell.
    /// </summary>
    private delegate void ColumnRowDelegate (ColumnRow columnRow);

    /// <summary>
    /// Placeholder for a cell of a TableLayoutPanel. It is pushed on the stack but never added to
    /// any parent, so the controls added while it is on top land at its column and row.
    /// </summary>
    private class ColumnRow : Control
    {
      internal ColumnRow (TableLayoutPanel setPanel, int setColumn, int setRow)
      {
        panel = setPanel;
        column = setColumn;
        row = setRow;
      }

      internal int column;
      internal TableLayoutPanel panel;
      internal int row;

      /// <summary>
      /// Places the control in the stored panel at the stored column and row, rather than letting
      /// the table choose the next free cell.
      /// </summary>
      internal void addControl (Control control)
      {
        panel.Controls.Add (control, column, row);
      }
    }

    /// <summary>
    /// Requires a TableLayoutPanel on top of the stack, or the cast throws. The new cell
    /// placeholder then becomes the top while d runs.
    /// </summary>
    private void add (int setColumn, int setRow, ColumnRowDelegate d)
    {
      var cr = new ColumnRow ((TableLayoutPanel)buildStack.Peek (), setColumn, setRow);
      pushControl (cr, () => {
        d (cr);
      });
    }

    private delegate void GroupBoxDelegate (GroupBox groupBox);

    /// <summary>
    /// Auto-sized group box captioned setText. TabStop is off, so tabbing skips the frame itself.
    /// </summary>
    private void add (string setText, GroupBoxDelegate d)
    {
      GroupBox groupBox = new GroupBox ();
      groupBox.AutoSize = true;
      groupBox.AutoSizeMode = AutoSizeMode.GrowAndShrink;
      groupBox.Text = setText;
      groupBox.TabStop = false;
      pushControl (groupBox, () => {
        d (groupBox);
      });
    }

    private delegate void StatusStripDelegate (StatusStrip statusStrip);

    /// <summary>
    /// Adds a status strip and builds its items in d through the ToolStripItem overload of add.
    /// </summary>
    private void add (StatusStripDelegate d)
    {
      StatusStrip statusStrip = new StatusStrip ();
      pushControl (statusStrip, () => {
        d (statusStrip);
      });
    }

    private delegate void PanelDelegate (Panel panel);

    /// <summary>
    /// Auto-sized plain panel. It is used to give a label its own offset inside a table cell.
    /// </summary>
    private void add (PanelDelegate d)
    {
      Panel panel = new Panel ();
      panel.AutoSize = true;
      panel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
      pushControl (panel, () => {
        d (panel);
      });
    }

    private delegate void TableLayoutPanelDelegate (TableLayoutPanel panel);

    /// <summary>
    /// Table with columnCount columns and rowCount rows, each given a default style so that indexed
    /// style replacements such as RowStyles[1] are valid.
    /// </summary>
    private void add (int columnCount, int rowCount, TableLayoutPanelDelegate d)
    {
      TableLayoutPanel panel = new TableLayoutPanel ();
      panel.AutoSize = true;
      panel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
      // Mono sizes an auto-sized GroupBox from its Fill-docked child's bounds, which then grow
      // each other; a table in a group box is placed in its display area instead.
      if (buildStack.Peek () is GroupBox)
        panel.Location = buildStack.Peek ().DisplayRectangle.Location;
      else
        panel.Dock = DockStyle.Fill;
      // Styles are added in a loop because setting the counts alone leaves the style collections
      // empty.
      panel.ColumnCount = columnCount;
      for (int i = 0; i < panel.ColumnCount; i++) {
        panel.ColumnStyles.Add (new ColumnStyle ());
      }
      panel.RowCount = rowCount;
      for (int i = 0; i < panel.RowCount; i++) {
        panel.RowStyles.Add (new RowStyle ());
      }
      pushControl (panel, () => {
        d (panel);
      });
    }

    private delegate void LabelDelegate (Label label);

    /// <summary>
    /// Auto-sized label with the given text, attached to the current container.
    /// </summary>
    private void add (string setText, LabelDelegate d)
    {
      Label label = new Label ();
      label.AutoSize = true;
      label.Text = setText;
      pushControl (label, () => {
        d (label);
      });
    }

    private void add (string setText, int column, int row, LabelDelegate d)
    {
      Label label = new Label ();
      label.AutoSize = true;
      label.Text = setText;
      pushControl (label, () => {
        d (label);
      });
    }

    /// <summary>
    /// Wraps the label in its own panel and sets its y position there. With y of 4, the label sits
    /// 4 pixels below the panel top, which lines it up with the combo boxes in the same row.
    /// </summary>
    private void add (string setText, int y, LabelDelegate d)
    {
      add (delegate(Panel p) {
        add (setText, (Label label) => {
          label.Location = new Point (0, y);
          d (label);
        });
      });
    }

    /// <summary>
    /// Core attach step used by every pushControl.
    /// </summary>
    private void add (Control control)
    {
      // Cell placeholders are skipped, so ColumnRow never joins the control tree. A control added
      // while a placeholder is on top goes into that placeholder's table cell.
      if (control.GetType () != typeof(ColumnRow)) {
        Control top = buildStack.Peek ();
        if (top.GetType () == typeof(ColumnRow))
          ((ColumnRow)top).addControl (control);
        else
          top.Controls.Add (control);
      }
    }

    private delegate void ControlDelegate (Control control);

    /// <summary>
    /// Generic form for a control that is already built, letting d set it up while it is on top of
    /// the stack.
    /// </summary>
    private void add (Control control, ControlDelegate d)
    {
      pushControl (control, () => {
        d (control);
      });
    }

    /// <summary>
    /// Requires a ToolStrip on top, which StatusStrip is, and appends the item to its items.
    /// </summary>
    private void add (ToolStripItem item)
    {
      ((ToolStrip)buildStack.Peek ()).Items.Add (item);
    }
    #endregion

    #region Central window building
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose (bool disposing)
    {
      // Releases the components container when it is present during an explicit dispose, then lets
      // the base Form release the rest.
      if (disposing && (components != null)) {
        components.Dispose ();
      }
      base.Dispose (disposing);
    }

    /// <summary>
    /// Entry point of the build, called once from the constructor.
    /// </summary>
    private void InitializeComponent ()
    {
      ComponentResourceManager resources = new ComponentResourceManager (typeof(zenveDorControlPanelForm));

      // The stack must exist before the first push.
      buildStack = new Stack<Control> ();
      // The form itself is pushed without add, since it has no parent, so top-level controls
      // attach directly to it.
      basicPush (this, () => {
        initializeControls (resources);
      });
 
      // One layout pass for the whole tree, since every basicPush resumed layout without
      // performing it.
      this.PerformLayout ();
    }
    #endregion
  
    /// <summary>
    /// The status strip is added first, then a one-column, two-row table holding the manual
    /// controls and the main area.
    /// </summary>
    private void initializeControls (ComponentResourceManager resources)
    {
      statusStrip (resources);

      add (1, 2, (TableLayoutPanel topPanel) => {
        // The second row takes all remaining height, so the manual section keeps its natural size
        // and the viewer area stretches.
        topPanel.RowStyles [1] = new RowStyle (SizeType.Percent, 100);
        manualGroupBox ();
        viewerAndMachine ();
        // Sets the form's own properties from inside the table builder. This only touches the
        // form, not the stack, so its position among the calls does not change the layout.
        form (resources);
      });
    }

    private void form (ComponentResourceManager resources)
    {
      this.AutoScaleDimensions = new SizeF (6F, 13F);
      this.AutoScaleMode = AutoScaleMode.Font;
      // The client area is fixed at 1000 by 850 when the form opens, and the form opens centered
      // on screen.
      ClientSize = new Size (1000, 850);
      Icon = ((Icon)(resources.GetObject ("$Icon")));
      StartPosition = FormStartPosition.CenterScreen;
      this.Text = "zenveDor Machine Control Panel";
    }

    /// <summary>
    /// Nests a one-cell table, a Manual group box and a two-column table, so the output buttons
    /// fill the first cell and the combo panel the second.
    /// </summary>
    private void manualGroupBox ()
    {
      add (1, 1, (TableLayoutPanel t) => {
        add ("Manual ", (GroupBox manualGroupBox) => {
          manualGroupBox.Dock = DockStyle.Fill;

          add (2, 1, (TableLayoutPanel p) => {
            outputButtonsTable ();
            comboPanel ();
          });
        });
      });
    }

    /// <summary>
    /// Builds a coordinate readout with one row per axis. Machine coordinates get an extra velocity
    /// row directly after the last axis.
    /// </summary>
    private void coordinatesGroupBox (string setText, CoordinateStyle style)
    {
      add (setText, (GroupBox g) => {

        // Seven rows are set up here; a definition with more axes adds cells beyond them through
        // the table's own growth.
        add (2, 7, (TableLayoutPanel coordinatesTable) => {
          coordinatesTable.Font = new Font ("Arial Black", 12, FontStyle.Regular, GraphicsUnit.Point, 0);

          // The axis rows are built inside the rebuild helper, so a changed definition with a
          // different axis count gets a matching number of rows.
          nowAndWhenDefinitionChanges(() =>{
            // The for variable i is shared by every closure, but each add runs its delegate
            // immediately, so every control is built with the current value. For three axes, rows
            // 0 to 2 get axes 0 to 2.
            for (int i = 0; i < machine.Definition.Axes.Length; i++) {
              add (0, i, (ColumnRow cr) => {
                add (new AxisNameLabel (machine, i));
              });

              add (1, i, (ColumnRow cr2) => {
                CoordinateLabel label = new CoordinateLabel (machine, i);
                add (label);
                label.CoordinateStyle = style;
              });
            }

            // With three axes the velocity label and its V caption go in row 3, under the last
            // axis.
            if (style == CoordinateStyle.MachineCoordinates) {
              add (0, machine.Definition.Axes.Length, (ColumnRow cr) => {
                add ("V", (Label velocityNameLabel) => {
                  velocityNameLabel.BackColor = Color.Bisque;
                });
              });

              add (1, machine.Definition.Axes.Length, (ColumnRow cr) => {
                MachineVelocityLabel velocityLabel = new MachineVelocityLabel (machine);
                add (velocityLabel);
              });
            }
          });
        });
      });        
    }

    /// <summary>
    /// One column is reserved for the greatest possible number of outputs, and each output defined
    /// by the current definition gets a button in its own column.
    /// </summary>
    private void outputButtonsTable ()
    {
      add (Machine.MaxNumberOfOutputs, 1, (TableLayoutPanel outputButtonsTable) => {

        nowAndWhenDefinitionChanges(() =>{
          // Rebuilt on definition change, so the number of buttons follows
          // Definition.Outputs.Length.
          for (int i = 0; i < machine.Definition.Outputs.Length; i++) {
            add (i, 0, (ColumnRow cr) => {
              OutputOnOffButton button = new OutputOnOffButton (machine, i);
              add (button);
              button.UseVisualStyleBackColor = true;
            });
          }
        });
      });
    }

    /// <summary>
    /// Six columns take three label and combo pairs in the order they are added: tool, macro and
    /// configuration.
    /// </summary>
    private void comboPanel ()
    {
      add (6, 1, (TableLayoutPanel comboPanel) => {
        comboPanel.Dock = DockStyle.Right;

        // The tool label shows the current tool's name after "Tool", or just "Tool" when none is
        // set. It is refreshed on every status change.
        add ("Tool", 4, (Label toolLabel) => {

          machine.StatusChanged += (object sender, EventArgs e) => {
            toolLabel.Text = (machine.Tool == null) ? "Tool" : "Tool " + machine.Tool.Name;
          };
        
        });
        add (new ToolsComboBox (machine, tools));

        add ("Macro", 4, (l) => {
        });
        add (new MacrosComboBox (machine, macros));

        add ("Configuration", 4, (l) => {
        });
        add (new MachineDefinitionComboBox (machine, definitions, definitions.FactorySettings));
      });
    }

    /// <summary>
    /// The first column takes all spare width for the viewer, and the machine group box keeps its
    /// natural width on the right.
    /// </summary>
    private void viewerAndMachine ()
    {
      add (2, 1, (TableLayoutPanel p) => {
        p.Dock = DockStyle.Fill;
        p.ColumnStyles [0] = new ColumnStyle (SizeType.Percent, 100);

        viewer ();
        machineGroupBox ();
      });
    }

    /// <summary>
    /// Stacks the machine position, part position, jog and run sections in the four rows of one
    /// column.
    /// </summary>
    private void machineGroupBox ()
    {
      add ("Machine", (GroupBox groupBox) => {
        add (1, 4, (TableLayoutPanel p) => {
          coordinatesGroupBox ("Machine Position", CoordinateStyle.MachineCoordinates);
          coordinatesGroupBox ("Part Position", CoordinateStyle.PartCoordinates);
          jogGroupBox ();
          runGroupBox ();
        });
      });
    }

    private void viewer ()
    {
      zenveDorFutureViewer viewer = new zenveDorFutureViewer ();
      add (viewer);
      viewer.Dock = DockStyle.Fill;
      viewer.RenderEnabled = true;
      // The viewer gets the current state immediately, then gets it again on every status change.
      viewer.machineStatusChanged (machine);
      machine.StatusChanged += (object sender, EventArgs e) => {
        viewer.machineStatusChanged (machine);
      };
    }

    /// <summary>
    /// A seven-row column holding the feed-rate slider, the emergency stop, compile and run
    /// buttons, then pause and simulate.
    /// </summary>
    private void runGroupBox ()
    {
      add ("Run", (GroupBox groupBox) => {
        add (1, 7, (TableLayoutPanel p) => {
          // The FRO caption and slider share a two-column row.
          add (2, 1, (TableLayoutPanel froTable) => {
            add ("FRO", (Label froLabel) => {
              froLabel.Font = new Font ("Arial Black", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            });

            TrackBar froTrackBar = new TrackBar ();
            add (froTrackBar);
            froTrackBar.Dock = DockStyle.Fill;
            froTrackBar.Maximum = 100;
            // The slider covers 25 to 100 in ticks of 5. machine.FRO must be within that range
            // when the form is built, or assigning Value throws.
            froTrackBar.Minimum = 25;
            froTrackBar.TickFrequency = 5;
            // Value is set before the ValueChanged handler is attached, so this initial assignment
            // is not written back to the machine.
            froTrackBar.Value = machine.FRO;
            froTrackBar.ValueChanged += (object sender, EventArgs e) => {
              machine.FRO = froTrackBar.Value;
            };

           });

          // The three machine buttons take the machine and are only styled here. Their behaviour
          // lies in their own classes.
          EStopButton eStopButton = new EStopButton (machine);
          add (eStopButton);
          eStopButton.Dock = DockStyle.Fill;
          eStopButton.BackColor = System.Drawing.Color.Red;
          eStopButton.Font = new Font ("Arial Black", 12, FontStyle.Regular, GraphicsUnit.Point, 0);
          eStopButton.Text = "Emergency Stop";
          eStopButton.UseVisualStyleBackColor = false;

          CompileButton compileButton = new CompileButton (machine);
          add (compileButton);
          compileButton.Dock = DockStyle.Fill;
          compileButton.Font = new Font ("Arial Black", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
          compileButton.Text = "Compile GCode";
          compileButton.UseVisualStyleBackColor = true;

          RunButton runButton = new RunButton (machine);
          add (runButton);
          runButton.Dock = DockStyle.Fill;
          runButton.BackColor = System.Drawing.Color.LightGreen;
          runButton.Font = new Font ("Arial Black", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
          runButton.Text = "Run";
          runButton.UseVisualStyleBackColor = false;

          pauseButton ();
          simulateCheckBox ();
        });
      });
    }

    /// <summary>
    /// Builds a single pause and resume toggle whose text shows its current mode.
    /// </summary>
    private void pauseButton ()
    {
      Button pauseButton = new Button ();
      add (pauseButton);
      pauseButton.Dock = DockStyle.Fill;
      pauseButton.UseVisualStyleBackColor = true;
      // The text is set from the paused state at build time and refreshed on every status change.
      pauseButton.Text = machine.Status.IsPaused ? "Resume" : "Pause";
      pauseButton.Font = new Font ("Arial Black", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
      pauseButton.Enabled = machine.Status.IsOperational;
      // The click action is chosen from the button's current text. "Pause" pauses and any other
      // text, which is "Resume" here, resumes.
      pauseButton.Click += (object sender, EventArgs e) => {
        if (pauseButton.Text == "Pause") {
          machine.pause ();
        }
        else {
          machine.resume ();
        }
      };

      // The button is enabled only while the machine reports that it is operational.
      machine.StatusChanged += (object sender, EventArgs e) => {
        pauseButton.Enabled = machine.Status.IsOperational;
        pauseButton.Text = machine.Status.IsPaused ? "Resume" : "Pause";
      };
    }

    /// <summary>
    /// The check box sets the machine's Disengaged flag and is enabled only while the machine is
    /// operational.
    /// </summary>
    private void simulateCheckBox ()
    {
      CheckBox simulateCheckBox = new CheckBox ();
      add (simulateCheckBox);
      simulateCheckBox.Dock = DockStyle.Fill;
      simulateCheckBox.Text = "Simulate";
      simulateCheckBox.Font = new Font ("Arial Black", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
      simulateCheckBox.UseVisualStyleBackColor = true;
      simulateCheckBox.Enabled = machine.Status.IsOperational;
      // A CheckBox toggles Checked before raising Click, so the handler sees the new state.
      simulateCheckBox.Click += (object sender, EventArgs e) => {
        machine.Disengaged = simulateCheckBox.Checked;
      };

      machine.StatusChanged += (object sender, EventArgs e) => {
        simulateCheckBox.Enabled = machine.Status.IsOperational;
      };
    }

    /// <summary>
    /// The jog section holds one row per axis with its name and a pair of jog buttons, followed by
    /// a speed slider.
    /// </summary>
    private void jogGroupBox ()
    {
      add ("Jog", (GroupBox j) => {
        add (1, 2, (TableLayoutPanel p) => {
          // Jog rows go inside the rebuild helper, so they follow the current axis count.
          add (6, 3, (TableLayoutPanel axesTable) => {
            axesTable.Font = new Font ("Arial Black", 12, FontStyle.Regular, GraphicsUnit.Point, 0);

            nowAndWhenDefinitionChanges(() =>{
              for (int i = 0; i < machine.Definition.Axes.Length; i++) {
                // The axis name sits in its own panel, 5 pixels down, to line it up with the jog
                // buttons beside it.
                add (0, i, (ColumnRow cr) => {
                  add (delegate (Panel p2) {
                    AxisNameLabel anl = new AxisNameLabel (machine, i);
                    add (anl);

                    anl.Location = new System.Drawing.Point (0, 5);
                  });
                });

                add (1, i, (ColumnRow cr) => {
                  add (new JogButton (machine, i, false));
                });

                add (2, i, (ColumnRow cr) => {
                  add (new JogButton (machine, i, true));
                });
              }
            });
          });
          add (2, 1, (TableLayoutPanel jogVelocityTable) => {
            add ("Jog Speed", (Label jogVelocityLabel) => {
              jogVelocityLabel.Font = new Font ("Arial Black", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            });
            // The generic add overload is used here, so the slider is set up while it is on top of
            // the stack.
            add (new TrackBar (), (Control tb) => {
              TrackBar jogVelocityTrackBar = (TrackBar)tb;
              jogVelocityTrackBar.Dock = DockStyle.Fill;
              jogVelocityTrackBar.Maximum = 100;
              jogVelocityTrackBar.Minimum = 0;
              jogVelocityTrackBar.TickFrequency = 5;
              // The slider shows the jog fraction as a percentage. A fraction of 0.375 shows as
              // 37, since the cast truncates, and a slider value of 37 stores 0.37.
              jogVelocityTrackBar.Value = (int)(machine.JogVelocityFraction * 100);
              jogVelocityTrackBar.ValueChanged += (object sender, EventArgs e) => {
                machine.JogVelocityFraction = (double)jogVelocityTrackBar.Value / 100;
              };

            });

          });
        });
      });
    }

    /// <summary>
    /// Fills the status strip with a hint, compile statistics, a progress bar, an options drop-down
    /// and an alerts label, in left-to-right order.
    /// </summary>
    private void statusStrip (ComponentResourceManager resources)
    {
      add ((StatusStrip statusStrip) => {

        ToolStripStatusLabel status = new ToolStripStatusLabel ();
        add (status);
        status.BorderSides = ToolStripStatusLabelBorderSides.All;
        status.BorderStyle = Border3DStyle.SunkenInner;
        status.AutoSize = true;
        // Spring lets the hint label take up whatever strip width the other items leave.
        status.Spring = true;
        status.Text = "Right click controls for options";
        status.TextAlign = ContentAlignment.MiddleLeft;

        ToolStripStatusLabel compileStatistics = new ToolStripStatusLabel ();
        add (compileStatistics);
        compileStatistics.BorderSides = ToolStripStatusLabelBorderSides.All;
        compileStatistics.BorderStyle = Border3DStyle.SunkenInner;
        machine.StatusChanged += (object sender, EventArgs e) => {
          // The text is assigned only when it differs, so status updates that leave the statistics
          // unchanged do not touch the label.
          if (compileStatistics.Text != machine.Status.CompileStatisticsText) {
            compileStatistics.Text = machine.Status.CompileStatisticsText;
          }
        };

        // The progress bar is kept at 250 by 24 pixels.
        MachineToolStripProgressBar progressBar = new MachineToolStripProgressBar (machine);
        add (progressBar);
        progressBar.Size = new Size (250, 24);

        MachineToolStripDropDownButton options = new MachineToolStripDropDownButton (machine);
        add (options);
        options.DisplayStyle = ToolStripItemDisplayStyle.Image;
        // The drop-down's icon is loaded from the form's resources, and magenta pixels in it are
        // drawn transparent.
        options.Image = (System.Drawing.Image)resources.GetObject ("machineToolStripDropDownButton1.Image");
        options.ImageTransparentColor = Color.Magenta;
        options.Size = new Size (29, 28);

        // The alerts label takes the machine and gets the same sunken border as the other status
        // labels, with bold text.
        MachineAlertsStatusLabel machineAlertStatusLabel = new MachineAlertsStatusLabel (machine);
        add (machineAlertStatusLabel);
        machineAlertStatusLabel.BorderSides = ToolStripStatusLabelBorderSides.All;
        machineAlertStatusLabel.BorderStyle = Border3DStyle.SunkenInner;
        machineAlertStatusLabel.Font = new Font ("Tahoma", 8.25F, FontStyle.Bold);

      });
    }

  }
}
