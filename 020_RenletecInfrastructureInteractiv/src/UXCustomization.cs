/*
 * Registers four inheritable attached properties for dialog and popup presentation, each with a
 * static Set/Get accessor pair so the value can be set in XAML.
 */
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;

namespace Renletec.Infrastructure.Interactivity
{
  public static class UXCustomization
  {
    /// <summary>
    /// Inherits lets a value set on an ancestor flow down to every descendant that has no value of
    /// its own.
    /// </summary>
    public static readonly DependencyProperty DialogBackgroundEffectProperty = DependencyProperty.RegisterAttached(
      "DialogBackgroundEffect",
      typeof(Effect),
      typeof(FrameworkElement),
      new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits)
    );

    /// <summary>
    /// Like the background effect, this is null when unset; the storyboard is only stored and read
    /// back here, never started.
    /// </summary>
    public static readonly DependencyProperty DialogEffectStoryboardProperty = DependencyProperty.RegisterAttached(
      "DialogEffectStoryboard",
      typeof(Storyboard),
      typeof(FrameworkElement),
      new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits)
    );

    public static readonly DependencyProperty PopupDataTemplateProperty = DependencyProperty.RegisterAttached(
      "PopupDataTemplate",
      typeof(DataTemplate),
      typeof(FrameworkElement),
      new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits)
    );

    /// <summary>
    /// Defaults to 2.5 seconds wherever no ancestor sets a value.
    /// </summary>
    public static readonly DependencyProperty PopupFadeDurationProperty = DependencyProperty.RegisterAttached(
      "PopupFadeDuration",
      typeof(Duration),
      typeof(FrameworkElement),
      new FrameworkPropertyMetadata(new Duration(System.TimeSpan.FromSeconds(2.5)), FrameworkPropertyMetadataOptions.Inherits)
    );

    /// <summary>
    /// The accessors are thin wrappers; the Get methods cast the stored value, so inherited values
    /// are returned too.
    /// </summary>
    public static void SetDialogBackgroundEffect(DependencyObject obj, Effect value)
    {
      obj.SetValue(DialogBackgroundEffectProperty, value);
    }

    public static Effect GetDialogBackgroundEffect(DependencyObject obj)
    {
      return (Effect)obj.GetValue(DialogBackgroundEffectProperty);
    }

    public static void SetDialogEffectStoryboard(DependencyObject obj, Storyboard value)
    {
      obj.SetValue(DialogEffectStoryboardProperty, value);
    }

    public static Storyboard GetDialogEffectStoryboard(DependencyObject obj)
    {
      return (Storyboard)obj.GetValue(DialogEffectStoryboardProperty);
    }

    public static void SetPopupDataTemplate(DependencyObject obj, DataTemplate value)
    {
      obj.SetValue(PopupDataTemplateProperty, value);
    }

    public static DataTemplate GetPopupDataTemplate(DependencyObject obj)
    {
      return (DataTemplate)obj.GetValue(PopupDataTemplateProperty);
    }

    public static void SetPopupFadeDuration(DependencyObject obj, Duration value)
    {
      obj.SetValue(PopupFadeDurationProperty, value);
    }

    /// <summary>
    /// Duration is a value type, so this cast never sees null; the registered default supplies a
    /// value.
    /// </summary>
    public static Duration GetPopupFadeDuration(DependencyObject obj)
    {
      return (Duration)obj.GetValue(PopupFadeDurationProperty);
    }
  }
}
