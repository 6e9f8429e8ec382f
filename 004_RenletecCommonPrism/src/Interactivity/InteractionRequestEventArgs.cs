using System;

namespace Renletec.Common.Prism.Interactivity;

/// <summary>
/// Event args used with the <see cref="InteractionRequest{T}"/> class.
/// </summary>
public class InteractionRequestEventArgs : EventArgs
{
    /// <summary>
    /// Initializes a new instance of the <see cref="InteractionRequestEventArgs"/> class.
    /// </summary>
    /// <param name="data">The input (or parameter) for the interaction request.</param>
    public InteractionRequestEventArgs(object data)
    {
        // No null check is made; the data is stored as given, and only this class can replace it
        // afterwards.
        Data = data;
    }

    /// <summary>
    /// Gets the input (or parameter) for the interaction.
    /// </summary>
    /// <value>The input for the interaction.</value>
    public object Data { get; private set; }
}
