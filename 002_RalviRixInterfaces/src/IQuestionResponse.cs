using RalviRix.Interfaces.Enums;
using System;
using System.Collections.Generic;

namespace RalviRix.Interfaces
{
    /// <summary>
    /// One answer to a form question; which members are filled depends on the question type.
    /// </summary>
    public interface IQuestionResponse
    {
        string FileName { get; set; }
        /// <summary>
        /// A file arrives either as Base64 text or as raw bytes; both carry the same upload.
        /// </summary>
        string FileBase64 { get; set; }

        /// <summary>Gets or sets the FileBytes</summary>
        byte[] FileBytes { get; set; }

        /// <summary>Gets or sets the FirstNameOnPassport</summary>
        string FirstNameOnPassport { get; set; }
        /// <summary>
        /// Links the answer to the form question it answers.
        /// </summary>
        int FormQuestionId { get; set; }

        /// <summary>Gets or sets the LastNameOnPassport</summary>
        string LastNameOnPassport { get; set; }

        /// <summary>Gets or sets the MiddleNameOnPassport</summary>
        string MiddleNameOnPassport { get; set; }
        /// <summary>
        /// Chosen options for list-type questions; a multi-select can hold several.
        /// </summary>
        List<string> Options { get; set; }

        /// <summary>Gets or sets the PassportDateOfBirth</summary>
        DateTime? PassportDateOfBirth { get; set; }

        /// <summary>
        /// Gets or sets the PassportExpires
        /// </summary>
        DateTime? PassportExpires { get; set; }

        /// <summary>Gets or sets the PassportImageName</summary>
        string PassportImageName { get; set; }
        /// <summary>
        /// Base64 form of the passport image, alongside PassportImageBytes.
        /// </summary>
        string PassportImageBase64 { get; set; }

        /// <summary>Gets or sets the PassportImageBytes</summary>
        byte[] PassportImageBytes { get; set; }

        /// <summary>Gets or sets the PassportIssued</summary>
        DateTime? PassportIssued { get; set; }

        /// <summary>
        /// Gets or sets the PassportIssuedBy
        /// </summary>
        string PassportIssuedBy { get; set; }
        /// <summary>
        /// The passport members are used for a Passport question rather than Value.
        /// </summary>
        string PassportNumber { get; set; }

        /// <summary>Gets or sets the PassportPlaceOfBirth</summary>
        string PassportPlaceOfBirth { get; set; }

        /// <summary>Gets or sets the PassportSex</summary>
        string PassportSex { get; set; }

        /// <summary>Gets or sets the PassportStatus</summary>
        UserPassportStatus? PassportStatus { get; set; }
        /// <summary>
        /// Single text answer for plain questions such as text boxes or emails.
        /// </summary>
        string Value { get; set; }
    }
}
