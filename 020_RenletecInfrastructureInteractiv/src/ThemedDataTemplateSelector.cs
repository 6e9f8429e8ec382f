/*
 * Picks a data template by looking up an application resource keyed on the item's type and the
 * selected theme, falling back to the base selector.
 */
using System.Windows;
using System.Windows.Controls;

namespace Renletec.Infrastructure.Interactivity
{
  public class ThemedDataTemplateSelector : DataTemplateSelector
  {
    #region Enums

    public enum ThemeStyle
    {
      Light,
      Dark,
    }

    #endregion

    public ThemeStyle Theme { get; set; }

    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
      if (item == null)
      {
        return base.SelectTemplate(item, container);
      }

      // For example, an item of type App.Models.Note with Theme Dark looks up
      // App.Models.Note_Dark.
      var template = $"{item.GetType().FullName}_{this.Theme}";

      DataTemplate result = null;
      try
      {
        result = Application.Current.FindResource(template) as DataTemplate;
      }
      catch (System.Exception)
      {
      }

      if (result == null)
      {
        return base.SelectTemplate(item, container);
      }

      return result;
    }
  }
}
