/*
 * Exceptions for failures when starting a production. The base type's constructors are protected,
 * so only its subclasses can be created. The subclasses carry fixed messages for a missing model,
 * an incompatible model and a model without a flipside. The flipside exception also carries the
 * ShapeDesign side involved.
 */
using System;
using Rig.Interop.Core;

namespace Renletec.DAL.Models
{
    [Serializable]
    public class ProductionStartException : Exception
    {
        protected ProductionStartException(string message) : base(message) { }
        protected ProductionStartException(string message, Exception innerException) : base(message, innerException) { }
    }

    [Serializable]
    public class ProductionStartNoModelException : ProductionStartException
    {
        /// <summary>
        /// Chains with a null inner exception, so the result has the fixed message and no inner
        /// exception.
        /// </summary>
        public ProductionStartNoModelException() : this(null) { }
        public ProductionStartNoModelException(Exception innerException) : base("No model in current order", innerException) { }
    }

    [Serializable]
    public class ProductionStartIncompatibleModelException : ProductionStartException
    {
        public ProductionStartIncompatibleModelException() : this(null) { }
        public ProductionStartIncompatibleModelException(Exception innerException) : base("Incompatible model in current order", innerException) { }
    }

    public class ProductionStartNoFlipsideException : ProductionStartException
    {
        public ProductionStartNoFlipsideException(ShapeDesign side) : base("Model without flipside")
        {
            Side = side;
        }

        public ShapeDesign Side { get; private set; }
    }
}
