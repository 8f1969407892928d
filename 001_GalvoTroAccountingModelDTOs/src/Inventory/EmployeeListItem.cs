/*
 * Immutable record holding one employee's summary fields for a list, with init-only properties set
 * once through an object initializer.
 */
namespace GalvoTro.Accounting.Model.DTOs.Inventory
{
    public sealed record EmployeeListItem
    {
        public int Id { get; init; }
        public string EmployeeCode { get; init; }
        public string EmployeeName { get; init; }

        public string DepartmentCostCenterName { get; init; }
        public string Designation { get; init; }
        /// <summary>
        /// Nullable, so it may hold no user account id.
        /// </summary>
        public long? UserAccountId { get; init; }
        public bool IsActive { get; init; }
    }
}
