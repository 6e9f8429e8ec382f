using System;
using System.Collections.Generic;
using System.Xml;

namespace Renletec.DAL
{
  /// <summary>
  /// Describes a validation rule for the entity.
  /// </summary>
  public abstract class ValudationRule
  {
    #region properties

    /// <summary>
    /// Gets the name of the property this rule describes.
    /// </summary>
    public String PropertyName { get; set; }

    /// <summary>
    /// Gets who's responsible for handling the required trigger.
    /// </summary>
    public RuleTrigger Reuired { get; set; }

    /// <summary>
    /// Gets who's responsible for handling the capitalize trigger.
    /// </summary>
    public RuleTrigger Capitalize { get; set; }

    /// <summary>
    /// Gets who's responsible for handling the constraint trigger.
    /// </summary>
    public RuleTrigger Constraint { get; set; }

    /// <summary>
    /// Gets the xml description of this rule.
    /// </summary>
    public abstract XmlDocument XmlRule { get; set; }

    #endregion
  }

  /// <summary>
  /// Describes the validation rules for an entity.
  /// </summary>
  public class ValidationRuleSet
  {
    #region properties

    /// <summary>
    /// Gets the namespace of the service this set is associated with.
    /// </summary>
    public String Namespace { get; internal set; }

    /// <summary>
    /// Gets a dictionary of property name to rules.
    /// </summary>
    public Dictionary<String, ValudationRule> Rules { get; internal set; }

    #endregion
  }
}
