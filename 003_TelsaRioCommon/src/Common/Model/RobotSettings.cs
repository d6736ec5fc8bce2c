/*
 * Robot settings with value equality: eco mode, mute and language are compared field by field,
 * with matching operators and hash code. Setting Language also rebuilds LocalizedLanguage through
 * AvailableLanguage's cache.
 */
using BratazoCloud.Common.Models.Robot;
using TelsaRio.Common.Common.Model;
using TelsaRio.Common.ViewModels;
using System;

namespace TelsaRio.Common.Common.Model {
  public class RobotSettings : IEquatable<RobotSettings> {
    private string language;

    public bool EcoMode { get; set; }
    public bool Mute { get; set; }

    public string Language {
      get {
          return language;
      }
      set {
          language = value;
          // A null language throws here, because AvailableLanguage checks its cache with the code.
          LocalizedLanguage = new AvailableLanguage(language);
      }
    }


    public AvailableLanguage LocalizedLanguage { get; private set; }

    public override bool Equals(object obj) {
      RobotSettings p = obj as RobotSettings;
      // The comparison with null goes through the overloaded != operator, which handles null
      // before calling Equals.
      return p != null && Equals(p);
    }

    public static bool operator ==(RobotSettings sch1, RobotSettings sch2) {
      if (ReferenceEquals(sch1, sch2)) return true;
      if ((object)sch1 == null) return false;
      if ((object)sch2 == null) return false;
      return sch1.Equals(sch2);
    }

    public static bool operator !=(RobotSettings sch1, RobotSettings sch2) {
      if (ReferenceEquals(sch1, sch2)) return false;
      if ((object)sch1 == null) return true;
      if ((object)sch2 == null) return true;
      return !sch1.Equals(sch2);
    }

    /// <summary>
    /// Requires a non-null other; the operators and Equals(object) check for null first.
    /// </summary>
    public bool Equals(RobotSettings other) {
      if (this.EcoMode != other.EcoMode) return false;
      if (this.Mute != other.Mute) return false;
      // String inequality compares values ordinally, not references.
      if (this.Language != other.Language) return false;
      return true;
    }

    public override int GetHashCode() {
      // Unchecked lets the multiply-xor mix wrap instead of overflowing.
      unchecked {
        var hashCode = this.EcoMode.GetHashCode();
        hashCode = (hashCode * 397) ^ this.Mute.GetHashCode();
        // Language must have been set, otherwise hashing throws on the null field.
        hashCode = (hashCode * 397) ^ this.Language.GetHashCode();
        return hashCode;
      }
    }
  }
}
