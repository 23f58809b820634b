/*
 * Models for the visit list. PatientVisitItem is one visit with its patient, card UID, date, time
 * and amounts. PagedPatientVisitResponse wraps one page of visits with the paging figures needed
 * to enable navigation.
 */
using System;
using System.Collections.Generic;

namespace AttendanceManagement.Wpf.Models
{
    /// <summary>
    /// A visit as the server sends it (DTOPatientVisit): VisitDate "yyyy-MM-dd", VisitTime "hh:mm:ss".
    /// </summary>
    public class PatientVisitItem
    {
        public int Id { get; set; }
        public int PatientId { get; set; }
        public string? PatientName { get; set; }
        public string? CardUid { get; set; }
        /// <summary>
        /// System.Text.Json reads the "yyyy-MM-dd" text into a DateOnly and the time text into a
        /// TimeSpan.
        /// </summary>
        public DateOnly VisitDate { get; set; }
        public TimeSpan VisitTime { get; set; }
        public int TotalAmount { get; set; }
        public int ReceivedAmount { get; set; }
        public int Balance { get; set; }
        public bool HasTreatment { get; set; }
    }

    public class PagedPatientVisitResponse
    {
        public List<PatientVisitItem> PatientVisit { get; set; } = new();
        public int TotalCount { get; set; }
        public int PageNumber { get; set; }
        public int PageSize { get; set; }
        public int TotalPages { get; set; }
    }
}
