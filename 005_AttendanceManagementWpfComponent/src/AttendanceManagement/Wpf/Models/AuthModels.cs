using System;
using System.Collections.Generic;

namespace AttendanceManagement.Wpf.Models
{
    /// <summary>
    /// Login and sign-up body; PasswordHash carries the password as typed.
    /// </summary>
    public class User
    {
        public string Username { get; set; } = string.Empty;
        public string PasswordHash { get; set; } = string.Empty;
    }

    public class LoginResponse
    {
        public string AccessToken { get; set; } = string.Empty;
        public DateTime Expiration { get; set; }
        public int UserId { get; set; }
        public string Username { get; set; } = string.Empty;
        public RoleItem? Role { get; set; }
    }

    /// <summary>
    /// A role as the server sends it, both in the role list and inside the login response.
    /// </summary>
    public class RoleItem
    {
        public int Id { get; set; }
        public string Name { get; set; } = string.Empty;
    }

    /// <summary>
    /// The one-time security keys returned when an account is created.
    /// </summary>
    public class CreateUserResponse
    {
        public List<string> SecurityKeys { get; set; } = new();
    }

    public class ChangePasswordResponse
    {
        public int? RemainingKeysCount { get; set; }
    }
}
