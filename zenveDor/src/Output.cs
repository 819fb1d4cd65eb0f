/*
 * Holds an output's name and its on and off labels; each setter turns an empty string into a
 * default, so a new instance reads "Enter Output Name", "On" and "Off".
 */
using System;

namespace zenveDor {
  [Serializable]
  public class Output {
    public Output() {
      OffLabel  = "";
      OnLabel   = "";
      Name      = "";
    }
    /// <summary>
    /// Copies the fields directly, bypassing the setters' empty-string defaults.
    /// </summary>
    public Output(Output another) {
      Id       = another.Id;
      name     = another.name;
      onLabel  = another.onLabel;
      offLabel = another.offLabel;
    }
    public string OffLabel {
      get {
        return offLabel;
      }
      set {
        offLabel = value;
        // Only the empty string is replaced; null is stored as null.
        if (offLabel == "") {
          offLabel = "Off";
        }
      }
    }
    public string OnLabel {
      get {
        return onLabel;
      }
      set {
        onLabel = value;
        if (onLabel == "") {
          onLabel = "On";
        }
      }
    }
    public string Name {
      get {
        return name;
      }
      set {
        name = value;
        if (name == "") {
          name = "Enter Output Name";
        }
      }
    }
    public override string ToString() {
      return Name;
    }
    internal int Id;
    private string name;
    private string offLabel;
    private string onLabel;
  }
}
