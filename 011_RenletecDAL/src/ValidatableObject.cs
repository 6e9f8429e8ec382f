using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Text;
using BLToolkit.EditableObjects;
using BLToolkit.Reflection;
using BLToolkit.Validation;
using Renletec.Common;
using Renletec.Common.Utility;
using Renletec.DAL.Validation;

namespace Renletec.DAL
{
  /// <summary>
  /// Implements a validating <see cref="EditableObject"/>.
  /// </summary>
  /// <remarks>
  /// Inclusion of <see cref="ValidatableObject"/> in the <b>BLToolkit</b> 
  /// programming model is primarly to support the <see cref="IsDirtyMember"/> 
  /// method whose signature is defined as a protected member of the object in the 
  /// source code and hence does not expose a publically accessible inf to retrieve 
  /// member accessors can call.
  /// </remarks>
  public abstract class ValidatableObject : EditableObject, IDataErrorInfo
  {

    #region methods

    /// <summary>
    /// Validates the current object.
    /// </summary>
    public override void Validate()
    {
      // Every entry point builds a new context through CreateValidationContext, so overrides apply
      // the same way everywhere.
      Validator.Validate(Validator.InitContext(this.CreateValidationContext(), this, null, null));
    }

    /// <summary>
    /// Returns <see langword="true"/> if a specified field has a valid value,
    /// otherwise - <see langword="false"/>.
    /// </summary>
    /// <param name="fieldName">A name of the field to check.</param>
    /// <returns>
    /// The list of validation rules is calculated based on the field name passed. 
    /// It includes all rules with a name equal to the field name and all rules 
    /// with an undefined name.
    /// </returns>
    public override bool IsValid(string fieldName)
    {
      // A null or empty name checks every member through IsValid() and not through the Validator.
      if (String.IsNullOrEmpty(fieldName))
      {
        return this.IsValid();
      }

      return Validator.IsValid(Validator.InitContext(this.CreateValidationContext(), this, null, null), fieldName);
    }

    /// <summary>
    /// Returns <see langword="true"/> if a specified field has a valid value,
    /// otherwise - <see langword="false"/>.
    /// </summary>
    /// <param name="propertyExpression">A name of the field to check.</param>
    /// <returns>
    /// The list of validation rules is calculated based on the field name passed. 
    /// It includes all rules with a name equal to the field name and all rules 
    /// with an undefined name.
    /// </returns>
    public Boolean IsValid<T>(Expression<Func<T>> propertyExpression)
    {
      // The property name is taken from the lambda, so renames are checked by the compiler.
      return this.IsValid(PropertyExtensions.GetPropertyName(propertyExpression));
    }

    /// <summary>
    /// Returns true if all fields of an object have valid values.
    /// </summary>
    /// <remarks>
    /// Validator iterates through corresponded properties of the object
    /// and applies all validation rules for each property found.
    /// </remarks>
    /// <returns>
    /// <see langword="true"/> if all properties are valid, otherwise - <see langword="false"/>.
    /// </returns>
    public Boolean IsValid()
    {
      ValidationContext context = Validator.InitContext(this.CreateValidationContext(), this, null, null);

      // This stops at the first failing rule; it only answers yes or no and does not collect
      // messages.
      foreach (MemberAccessor member in context.TypeAccessor)
      {
        ValidatorBaseAttribute[] validators = member.GetAttributes<ValidatorBaseAttribute>();

        if (validators != null)
        {
          context.MemberAccessor = member;
          // Each member's value is read once and shared by all of its validators.
          context.Value = member.GetValue(context.Object);

          for (int i = 0; i < validators.Length; i++)
          {
            if (!validators[i].IsValid(context))
            {
              return false;
            }
          }
        }
      }

      return true;
    }

    /// <summary>
    /// Checks specified field of an object and returns a list of error messages.
    /// </summary>
    /// <remarks>
    /// The list of validation rules is calculated based on the field name passed. 
    /// It includes all rules with a name equal to the field name and all rules 
    /// with an undefined name.
    /// </remarks>
    /// <param name="fieldName">A name of the field to check.</param>
    /// <returns>An array of error messages.</returns>
    public override string[] GetErrorMessages(string fieldName)
    {
      return Validator.GetErrorMessages(Validator.InitContext(this.CreateValidationContext(), this, null, null), fieldName);
    }

    /// <summary>
    /// Returns a error message as a lines of a string.
    /// </summary>
    /// <param name="fieldName">A name of the field to check.</param>
    /// <returns></returns>
    public String GetErrorMessage(String fieldName)
    {
      var errors = this.GetErrorMessages(fieldName);
      // No errors gives an empty string, which IDataErrorInfo treats as valid.
      if (errors.Length == 0)
        return String.Empty;

      var message = new StringBuilder();

      foreach (var s in errors)
        message.AppendString(s, '\n');

      return message.ToString();
    }

    /// <summary>
    /// Retrieves a value indicating if a given member is dirty.
    /// </summary>
    /// <typeparam name="T">The type of the member to check.</typeparam>
    /// <param name="propertyExpression">An expression identifying the member to check.</param>
    /// <returns><see langword="true"/> if the value is dirty, <see langword="false"/> otherwise.</returns>
    public Boolean IsDirtyMember<T>(Expression<Func<T>> propertyExpression)
    {
      return this.IsDirtyMember(PropertyExtensions.GetPropertyName(propertyExpression));
    }

    #endregion

    #region Interface IDataErrorInfo

    /// <summary>
    /// Gets an error message indicating what is wrong with this object.
    /// </summary>
    /// <returns>An error message indicating what is wrong with this object. The default is an empty string ("").</returns>
    public virtual String Error
    {
      get
      {
        // Only a generic message is given at object level; messages for each field come from the
        // indexer.
        if (!this.IsValid())
          return GlobalParams.InvalidObjectMessage;

        return String.Empty;
      }
    }

    /// <summary>
    /// Gets the error message for this name.
    /// </summary>
    /// <param name="columnName">The name of the property whose error message to get. </param>
    /// <returns>The error message for the property. The default is an empty string ("").</returns>
    public virtual String this[string columnName]
    {
      get
      {
        // A name that no rule targets still runs the unnamed rules.
        if (!this.IsValid(columnName))
          return this.GetErrorMessage(columnName);

        return String.Empty;
      }
    }

    #endregion

    #region implementation

    /// <summary>
    /// Factory method for retreiving the <see cref="ValidationContext"/> instance for the current instance.
    /// </summary>
    /// <remarks>
    /// Default implementation returns an instance of <see cref="RenletecValidationContext"/>.
    /// </remarks>
    protected virtual ValidationContext CreateValidationContext()
    {
      return new RenletecValidationContext();
    }

    /// <summary>
    /// Create a property-changed event notification for the property with the given name.
    /// </summary>
    protected void OnPropertyChanged<T>(Expression<Func<T>> propertyExpression)
    {
      this.OnPropertyChanged(PropertyExtensions.GetPropertyName(propertyExpression));
    }

    /// <summary>
    /// Raises the <see cref="EditableObject.PropertyChanged"/> event.
    /// </summary>
    /// <param name="e">A record containing information about this event.</param>
    protected void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
    {
      this.OnPropertyChanged(e.PropertyName);
    }

    /// <summary>
    /// Marks the value of a member as having been changed, but without actually notifying clients.
    /// </summary>
    /// <param name="propertyExpression">An expression identifying the member to mark.</param>
    /// <remarks>This method is not available on the public interface because it is 
    /// risky to call and can reset the object into an invalid state.</remarks>
    protected void AcceptMemberChanges<T>(Expression<Func<T>> propertyExpression)
    {
      // This clears the dirty state for one member only and raises no notification.
      this.AcceptMemberChanges(PropertyExtensions.GetPropertyName(propertyExpression));
    }

    #endregion
  }
}
