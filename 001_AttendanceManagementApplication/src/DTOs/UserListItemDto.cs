namespace AttendanceManagement.Application.DTOs
{
    public class UserListItemDto
    {
        public int Id { get; set; }
        public string Username { get; set; } = string.Empty;
        /// <summary>User's NFC card UID, or null if not mapped.</summary>
        public string? CardUid { get; set; }
        /// <summary>Role ID when set. Null when unmapped.</summary>
        public int? RoleId { get; set; }
        /// <summary>Role name when set. Null when unmapped.</summary>
        public string? RoleName { get; set; }
    }

    /// <summary>
    /// TotalCount counts all matching users, independent of the page returned.
    /// </summary>
    public class DTOPagedUserResult
    {
        public List<UserListItemDto> Users { get; set; } = new();
        public int TotalCount { get; set; }
    }
}
