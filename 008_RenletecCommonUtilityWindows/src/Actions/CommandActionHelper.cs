using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Renletec.Common.Utility.Windows.Actions
{
    /// <summary>
    /// Shared by actions that resolve a command from a name on the element's DataContext.
    /// </summary>
    internal static class CommandActionHelper
    {
        /// <summary>
        /// Attempts to locate the specified command via reflection.
        /// </summary>
        /// <param name="source">The object used to locate a DataContext to search for the command.</param>
        /// <param name="commandName">The name of the command to search for.</param>
        /// <returns>The command if found, otherwise null.</returns>
        public static ICommand GetCommandByName(DependencyObject source, string commandName)
        {
            // The method returns null when the source is not a FrameworkElement, when it has no
            // DataContext, when the name is blank, or when no matching property exists.
            ICommand command = null;

            //  Get the target object
            var element = source as FrameworkElement;

            //  If found and a command name was specified
            if (null != element && null != element.DataContext && !string.IsNullOrWhiteSpace(commandName))
            {
                //  Look for all public properties that return an ICommand interface on the target object's type
                System.Reflection.PropertyInfo commandPropertyInfo = 
                    element.DataContext.GetType().GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public)
                    .FirstOrDefault(p => typeof(ICommand).IsAssignableFrom(p.PropertyType) && string.Equals(commandName, p.Name, StringComparison.Ordinal));
                
                //  If a command property was found
                if (null != commandPropertyInfo)
                    command = (ICommand)commandPropertyInfo.GetValue(element.DataContext);
            }

            // The match is ordinal and case-sensitive, and only public instance properties whose
            // type can be assigned to ICommand are accepted. The value is read each time, so a
            // later change to the property is picked up.
            return command;
        }
    }
}
