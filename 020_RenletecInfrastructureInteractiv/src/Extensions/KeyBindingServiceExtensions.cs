/*
 * Sets up keyboard shortcuts on an IKeyBindingService. InitializeDefaultBindings registers four
 * shortcut groups first and then seven Global shortcuts, each a ShortcutKeyBinding with its own
 * ShortcutSwitchCommand and a Ctrl gesture. RegisterZoneNavigationShortcut adds a single binding
 * in the Navi group that navigates to a zone. The ShortcutBindingExtensions setters each assign
 * one property and return the same instance, so a binding can be configured in one fluent chain
 * inside RegisterShortcut. A null receiver passes through those setters unchanged instead of
 * throwing.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Renletec.Common.Prism.Services;
using Renletec.Infrastructure.Interactivity.Accessibility;
using Renletec.Infrastructure.Interactivity.Resources;
using Renletec.Services;

namespace Renletec.Infrastructure.Interactivity.Extensions
{
  /// <summary>
  /// Extension methods for <see cref="IKeyBindingService"/>.
  /// </summary>
  public static class KeyBindingServiceExtensions
  {
    /// <summary>
    /// Registers the shortcut which navigates to a specific zone represented through the specified registration name when triggered.
    /// </summary>
    /// <param name="service">Service instance. Cannot be null.</param>
    /// <param name="zoneID">The registration name of a region which represents a zone.</param>
    /// <param name="shortcutID">The registration name for the ShortcutKeyBinding. Cannot be null.</param>
    /// <param name="navService">Navigation service instance. Cannot be null.</param>
    public static ShortcutKeyBinding RegisterZoneNavigationShortcut( this IKeyBindingService service, string shortcutID, string zoneID, IZoneNavigationService navService )
    {
      // Stays null when no service is given, so the caller gets null back rather than an
      // exception; the navigation service is handed to the command as is.
      ShortcutKeyBinding shortcut = null;
      if ( service != null )
      {
        // The group ID is the literal "Navi", the same string RegisterGroups uses for the
        // navigation group, so both must change together.
        shortcut = new ShortcutKeyBinding( shortcutID, new ShortcutNavigationCommand( zoneID, navService ) ) { GroupID = "Navi" };
        service.RegisterShortcut( shortcut );
      }
      return shortcut;
    }

    /// <summary>
    /// Registers the following default shortcuts:
    /// <list type="bullet">
    /// <item><description>New</description></item>
    /// <item><description>Load</description></item>
    /// <item><description>Copy</description></item>
    /// <item><description>Save</description></item>
    /// <item><description>Import</description></item>
    /// <item><description>Export</description></item>
    /// <item><description>Undo</description></item>
    /// </list>
    /// </summary>
    /// <param name="service">Service instance. Cannot be null.</param>
    /// <param name="naviService">Navigation service instance. Cannot be null.</param>
    public static void InitializeDefaultBindings( this IKeyBindingService service, IZoneNavigationService naviService )
    {
      // Unlike RegisterZoneNavigationShortcut, a null service throws here, because both helpers
      // below dereference it directly.
      if ( service == null ) { throw new ArgumentNullException( "service" ); }

      // Groups are registered first, so the group IDs set on the shortcuts in RegisterShortcuts
      // already exist as registered groups when those shortcuts are added.
      RegisterGroups( service );
      RegisterShortcuts( service, naviService );
    }

    // ------------------------------------------------------
    #region Private Util functions

    private static void RegisterGroups( IKeyBindingService service )
    {
      // RegisterGroup's result goes through the SetDisplayName overload for
      // ShortcutGroupDescriptor, which ignores a null result; each display name comes from the
      // localized Strings resources.
      service.RegisterGroup( "Navi" ).SetDisplayName( Strings.ID_SHORTCUT_GROUP_NAVIGATION );
      service.RegisterGroup( "Global" ).SetDisplayName( Strings.ID_SHORTCUT_GROUP_GLOBAL );
      service.RegisterGroup( "QuickAction" ).SetDisplayName( Strings.ID_SHORTCUT_GROUP_QUICKACTION );
      service.RegisterGroup( "Other" ).SetDisplayName( Strings.ID_SHORTCUT_GROUP_OTHER );
    }

    /// <summary>
    /// Every binding here gets a new ShortcutSwitchCommand built from the same navigation service.
    /// Only the ID, display text and gesture differ, and each ID prefix matches the "Global" group
    /// it is assigned to.
    /// </summary>
    private static void RegisterShortcuts( IKeyBindingService service, IZoneNavigationService naviService )
    {
      service.RegisterShortcut(
        new ShortcutKeyBinding( "Global.Import", new ShortcutSwitchCommand( naviService ) )
          .SetGroupID( "Global" )
          .SetDisplayName( Strings.ID_SHORTCUT_IMPORT )
          .SetGesture( new KeyGesture( Key.I, ModifierKeys.Control ) ) );

      service.RegisterShortcut(
        new ShortcutKeyBinding( "Global.Export", new ShortcutSwitchCommand( naviService ) )
          .SetGroupID( "Global" )
          .SetDisplayName( Strings.ID_SHORTCUT_EXPORT )
          .SetGesture( new KeyGesture( Key.E, ModifierKeys.Control ) ) );

      service.RegisterShortcut(
        new ShortcutKeyBinding( "Global.New", new ShortcutSwitchCommand( naviService ) )
          .SetGroupID( "Global" )
          .SetDisplayName( Strings.ID_SHORTCUT_NEW )
          .SetGesture( new KeyGesture( Key.N, ModifierKeys.Control ) ) );
      service.RegisterShortcut(
        new ShortcutKeyBinding( "Global.Save", new ShortcutSwitchCommand( naviService ) )
          .SetGroupID( "Global" )
          .SetDisplayName( Strings.ID_SHORTCUT_SAVE )
          .SetGesture( new KeyGesture( Key.S, ModifierKeys.Control ) ) );
      service.RegisterShortcut(
        new ShortcutKeyBinding( "Global.Copy", new ShortcutSwitchCommand( naviService ) )
          .SetGroupID( "Global" )
          .SetDisplayName( Strings.ID_SHORTCUT_COPY )
          .SetGesture( new KeyGesture( Key.K, ModifierKeys.Control ) ) );

      service.RegisterShortcut(
        new ShortcutKeyBinding( "Global.Undo", new ShortcutSwitchCommand( naviService ) )
          .SetGroupID( "Global" )
          .SetDisplayName( Strings.ID_SHORTCUT_UNDO )
          .SetGesture( new KeyGesture( Key.R, ModifierKeys.Control ) ) );

      service.RegisterShortcut(
        new ShortcutKeyBinding( "Global.Load", new ShortcutSwitchCommand( naviService ) )
          .SetGroupID( "Global" )
          .SetDisplayName( Strings.ID_SHORTCUT_LOAD )
          .SetGesture( new KeyGesture( Key.O, ModifierKeys.Control ) ) );
    }

    #endregion
  }

  /// <summary>
  /// Extension methods for <see cref="ShortcutKeyBinding"/>.
  /// </summary>
  public static class ShortcutBindingExtensions
  {
    /// <summary>
    /// Replaces any gesture already set; a null gesture is stored as null.
    /// </summary>
    public static ShortcutKeyBinding SetGesture( this ShortcutKeyBinding shortcut, KeyGesture gesture )
    {
      if ( shortcut != null )
      {
        shortcut.Gesture = gesture;
      }
      return shortcut;
    }

    public static ShortcutKeyBinding SetDisplayName( this ShortcutKeyBinding shortcut, string displayName )
    {
      if ( shortcut != null )
      {
        shortcut.DisplayName = displayName;
      }
      return shortcut;
    }

    /// <summary>
    /// This overload for group descriptors lets a RegisterGroup result be named in the same chain.
    /// </summary>
    public static ShortcutGroupDescriptor SetDisplayName( this ShortcutGroupDescriptor group, string displayName )
    {
      if ( group != null )
      {
        group.DisplayName = displayName;
      }
      return group;
    }

    /// <summary>
    /// Assigns the ID that links a binding to a group registered through RegisterGroup, such as
    /// "Global".
    /// </summary>
    public static ShortcutKeyBinding SetGroupID( this ShortcutKeyBinding shortcut, string groupID )
    {
      if ( shortcut != null )
      {
        shortcut.GroupID = groupID;
      }
      return shortcut;
    }

    /// <summary>
    /// An alternative to the constructor argument for attaching a command; the default shortcuts
    /// above pass theirs through the constructor instead.
    /// </summary>
    public static ShortcutKeyBinding SetCommand( this ShortcutKeyBinding shortcut, ICommand command )
    {
      if ( shortcut != null )
      {
        shortcut.Command = command;
      }
      return shortcut;
    }
  }
}
