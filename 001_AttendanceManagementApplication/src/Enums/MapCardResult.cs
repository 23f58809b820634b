namespace AttendanceManagement.Application.Enums
{
    /// <summary>
    /// Result of mapping an NFC UID to a patient for visit marking.
    /// </summary>
    public enum MapCardResult
    {
        /// <summary>Successfully mapped (new or upsert).</summary>
        Success,
        /// <summary>Patient with given PatientId does not exist.</summary>
        PatientNotFound,
        /// <summary>Another patient already has this UID; cannot overwrite.</summary>
        CardAlreadyMappedToOtherPatient
    }
}
