/*
 * Declares deletion of a production identified by its Guid, reporting the outcome as a bool.
 */
using System;

namespace RalmeLor.Services
{ 
    public interface IProductionDAExtensions
    {
        bool DeleteProduction (Guid uidProduction);
    }
}
