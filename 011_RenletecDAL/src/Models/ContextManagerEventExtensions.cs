/*
 * Extension checks that tell a context event handler whether an event concerns the client, order
 * or production currently held by a ContextManager. An event whose UidEntity is Guid.Empty matches
 * any context, even a null one. Otherwise the context must be non-null and its matching uid must
 * equal the event's uid. The ContextViewModel overloads pass model?.Context, so a null model
 * behaves like a null context.
 */
using System;

namespace Renletec.DAL.Models
{
    public static class ContextManagerEventExtensions
    {
        public static bool IsSynchronizedWithContextClient(this ContextManagerEventArgs args, ContextManager ctx)
        {
            // Events built with the action-only constructor carry Guid.Empty, so they are relevant
            // to every listener whatever its current entity.
            if (args.UidEntity == Guid.Empty)
            {
                return true;
            }
            return ctx != null && args.UidEntity == ctx.UidClient;
        }

        public static bool IsSynchronizedWithContextOrder(this ContextManagerEventArgs args, ContextManager ctx)
        {
            if (args.UidEntity == Guid.Empty)
            {
                return true;
            }
            return ctx != null && args.UidEntity == ctx.UidOrder;
        }

        public static bool IsSynchronizedWithContextProduction(this ContextManagerEventArgs args, ContextManager ctx)
        {
            if (args.UidEntity == Guid.Empty)
            {
                return true;
            }
            return ctx != null && args.UidEntity == ctx.UidProduction;
        }

        public static bool IsSynchronizedWithContextClient(this ContextManagerEventArgs args, ContextViewModel model)
        {
            return args.IsSynchronizedWithContextClient(model?.Context);
        }

        public static bool IsSynchronizedWithContextOrder(this ContextManagerEventArgs args, ContextViewModel model)
        {
            return args.IsSynchronizedWithContextOrder(model?.Context);
        }

        public static bool IsSynchronizedWithContextProduction(this ContextManagerEventArgs args, ContextViewModel model)
        {
            return args.IsSynchronizedWithContextProduction(model?.Context);
        }
    }
}
