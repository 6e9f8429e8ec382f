/*
 * Three static tables describe the report columns: for each column name, its type and a getter on
 * the entity. AddColumns builds a table's schema from these tables, adding more of them as the
 * report level rises. MapObject writes one entity's getter results into a row. Schema and mapping
 * read the same keys, so AddColumns must run on a table before its rows are mapped. Indexing a
 * DataRow by a column the table lacks throws ArgumentException. The picture-id columns are created
 * here but are never written by MapObject.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Renletec.DAL;
using Renletec.DAL.Models;

namespace Renletec.Module.Print.Utility
{
    /// <summary>
    /// Copies clients, orders and productions into the rows of the report data sets. The columns
    /// are named after the entity and its property; a value the entity does not have is DBNull.
    /// </summary>
    internal static class MapHelper
    {
        /// <summary>
        /// Every report level gets these client columns. Adding an entry here adds a column to each
        /// report and maps it into each row.
        /// </summary>
        private static readonly Dictionary<string, (Type Type, Func<ClientEntity, object> Value)> kClientColumns =
            new Dictionary<string, (Type, Func<ClientEntity, object>)>
            {
                ["ClientId"] = (typeof(string), c => c.Id),
                ["ClientSalutation"] = (typeof(string), c => c.Salutation),
                ["ClientTitle"] = (typeof(string), c => c.Title),
                ["ClientFirstName"] = (typeof(string), c => c.FirstName),
                ["ClientLastName"] = (typeof(string), c => c.LastName),
                ["ClientBirthdate"] = (typeof(DateTime), c => c.Birthdate),
                ["ClientStreet"] = (typeof(string), c => c.Address.Street),
                ["ClientZip"] = (typeof(string), c => c.Address.Zip),
                ["ClientCity"] = (typeof(string), c => c.Address.City),
                ["ClientCountry"] = (typeof(string), c => c.Address.Country),
                ["ClientPhonePrivate"] = (typeof(string), c => c.PhonePrivate),
                ["ClientPhoneWork"] = (typeof(string), c => c.PhoneWork),
                ["ClientPhoneMobile"] = (typeof(string), c => c.PhoneMobile),
                ["ClientFax"] = (typeof(string), c => c.Fax),
                ["ClientEmail"] = (typeof(string), c => c.Email),
                ["ClientInsuranceType"] = (typeof(string), c => c.InsuranceType),
                ["ClientInsuranceCompany"] = (typeof(string), c => c.InsuranceCompany),
                ["ClientResponsible"] = (typeof(string), c => c.Responsible),
                ["ClientNotes"] = (typeof(string), c => c.Notes),
                ["ClientCreationDate"] = (typeof(DateTime), c => c.CreationInfo.CreationDate),
            };

        /// <summary>
        /// These columns are present only at the Order and Production levels. The column name is
        /// what templates bind to; the getter may read a differently spelled property.
        /// </summary>
        private static readonly Dictionary<string, (Type Type, Func<OrderEntity, object> Value)> kOrderColumns =
            new Dictionary<string, (Type, Func<OrderEntity, object>)>
            {
                ["OrderId"] = (typeof(string), o => o.Id),
                ["OrderKind"] = (typeof(string), o => o.Kind),
                ["OrderCreationDate"] = (typeof(DateTime), o => o.CreationInfo.CreationDate),
                ["OrderDueDate"] = (typeof(DateTime), o => o.DueDate),
                ["OrderResponsible"] = (typeof(string), o => o.Responsible),
                ["OrderPairs"] = (typeof(int), o => o.Pairs),
                ["OrderWeight"] = (typeof(float), o => o.Weight),
                ["OrderAttPhysician"] = (typeof(string), o => o.AttPhysician),
                ["OrderPathology"] = (typeof(string), o => o.Pathology),
                ["OrderPrescription"] = (typeof(string), o => o.Prescreption),
                ["OrderShoeState"] = (typeof(string), o => o.ShoeState),
                ["OrderShoeType"] = (typeof(string), o => o.ShoeType),
                ["OrderShoeSize"] = (typeof(string), o => o.ShoeSize),
                ["OrderShoeManufacturer"] = (typeof(string), o => o.ShoeManufacturer),
                ["OrderShoeModel"] = (typeof(string), o => o.ShoeModel),
                ["OrderExtraInfo"] = (typeof(string), o => o.ExtraInfo),
                ["OrderModelNote"] = (typeof(string), o => o.ModelNote),
                ["OrderBlockType"] = (typeof(string), o => o.BlockType),
                ["OrderBlockCover"] = (typeof(string), o => o.BlockCover),
            };

        /// <summary>The workflow and its state are shown by name, as the workflow manager knows them.</summary>
        private static readonly Dictionary<string, (Type Type, Func<(ProductionEntity Production, WorkflowManager Manager), object> Value)> kProductionColumns =
            new Dictionary<string, (Type, Func<(ProductionEntity Production, WorkflowManager Manager), object>)>
            {
                // The getter takes a pair so it can resolve ids through the workflow manager. A
                // workflow uid or state the manager does not know gives null, which is stored as
                // DBNull.
                ["ProductionId"] = (typeof(string), p => p.Production.Id),
                ["ProductionWorkflow"] = (typeof(string), p => p.Manager.Workflows.TryGetValue(p.Production.UidWorkflow, out var workflow) ? workflow.Name : null),
                ["ProductionState"] = (typeof(string), p => p.Manager.StateResources.TryGetValue(p.Production.State, out var state) ? state.DisplayName : null),
                ["ProductionPriority"] = (typeof(int), p => p.Production.Priority),
                ["ProductionCreationDate"] = (typeof(DateTime), p => p.Production.CreationInfo.CreationDate),
            };

        /// <summary>
        /// The columns of a report of that level: those of the client, and of its order and
        /// production where the level reaches them, each with the ids of their pictures.
        /// </summary>
        public static void AddColumns(DataTable table, ReportType level)
        {
            // Client columns come first and are added at every level, even ReportType.Unknown.
            AddColumns(table, kClientColumns, "ClientPhotoId");
            // The comparison relies on the enum order Unknown < Client < Order < Production. For
            // example, an Order report passes this check (Order >= Order) but fails the next
            // (Order >= Production), so it has client and order columns but no production ones.
            if (level >= ReportType.Order)
            {
                AddColumns(table, kOrderColumns, "OrderLeftModelId", "OrderRightModelId");
            }

            if (level >= ReportType.Production)
            {
                AddColumns(table, kProductionColumns, "ProductionLeftMeshId", "ProductionRightMeshId");
            }
        }

        public static void MapObject(ClientEntity client, DataRow row) => Map(client, row, kClientColumns);

        public static void MapObject(OrderEntity order, DataRow row) => Map(order, row, kOrderColumns);

        /// <summary>
        /// Production rows need the workflow manager so the workflow and state can be shown by
        /// name.
        /// </summary>
        public static void MapObject(ProductionEntity production, WorkflowManager workflowManager, DataRow row)
            => Map((production, workflowManager), row, kProductionColumns);

        /// <summary>
        /// Entity columns are added in the dictionary's enumeration order, then the picture-id
        /// columns. Calling this twice on one table throws DuplicateNameException, because
        /// DataColumnCollection refuses repeated names.
        /// </summary>
        private static void AddColumns<T>(DataTable table, Dictionary<string, (Type Type, Func<T, object> Value)> columns, params string[] imageIds)
        {
            foreach (var column in columns)
            {
                table.Columns.Add(column.Key, column.Value.Type);
            }

            foreach (var imageId in imageIds)
            {
                // Picture ids are plain ints. MapObject leaves them untouched, so they stay DBNull
                // unless the caller sets them.
                table.Columns.Add(imageId, typeof(int));
            }
        }

        private static void Map<T>(T entity, DataRow row, Dictionary<string, (Type Type, Func<T, object> Value)> columns)
        {
            foreach (var column in columns)
            {
                // A null from a getter, such as a missing workflow name, is written as
                // DBNull.Value, the DataRow marker for no value.
                row[column.Key] = column.Value.Value(entity) ?? DBNull.Value;
            }
        }
    }
}
