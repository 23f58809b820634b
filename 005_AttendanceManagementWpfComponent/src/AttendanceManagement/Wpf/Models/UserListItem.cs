/*
 * Models for the user list: one row per user with its optional card and role, and a page of rows
 * with a total count.
 */
using System.Collections.Generic;

namespace AttendanceManagement.Wpf.Models
{
    public class UserListItem
    {
        public int Id { get; set; }
        public string Username { get; set; } = string.Empty;
        public string? CardUid { get; set; }
        public int? RoleId { get; set; }
        public string? RoleName { get; set; }
    }

    public class PagedUserResponse
    {
        public List<UserListItem> Users { get; set; } = new();
        public int TotalCount { get; set; }
    }
}
