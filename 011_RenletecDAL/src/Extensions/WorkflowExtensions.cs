/*
 * Treats a workflow as a print workflow when its Uid matches the fixed id below or either
 * print-center id from DatabaseParams.
 */
using Renletec.Common.Params;
using System;

namespace Renletec.DAL.Extensions
{
	public static class WorkflowExtensions
	{
		private static readonly Guid PrintWF = new Guid("00000000-0000-0000-0000-000000000006"); // print workflow id

		public static bool IsPrintWorkflow(this Workflow workflow)
		{
			return workflow.Uid == PrintWF || workflow.Uid == DatabaseParams.PrintCenterClientWF || workflow.Uid == DatabaseParams.PrintCenterServerWF;
		}
	}
}
