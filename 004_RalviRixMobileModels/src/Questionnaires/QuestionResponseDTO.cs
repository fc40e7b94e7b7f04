/*
 * Carries one answer sent back for a form question, with members for text, chosen options, an
 * uploaded file, and passport details with a scan; most of them stay null for any one answer.
 */
using RalviRix.Interfaces;
using RalviRix.Interfaces.Enums;
using System;
using System.Collections.Generic;

namespace RalviRix.Mobile.Models.Questionnaires
{
    /// <summary>
    /// One answer, keyed by FormQuestionId; which members are filled depends on the question type.
    /// </summary>
    public class QuestionResponseDTO : IQuestionResponse
    {
        public int FormQuestionId { get; set; }
        public string Value { get; set; }
        public List<string> Options { get; set; }
        public string FileName { get; set; }
        /// <summary>
        /// A file can travel as Base64 text or as raw bytes; both members are plain properties and
        /// nothing converts one into the other.
        /// </summary>
        public string FileBase64 { get; set; }
        public byte[] FileBytes { get; set; }
        public UserPassportStatus? PassportStatus { get; set; }
        public string FirstNameOnPassport { get; set; }
        public string MiddleNameOnPassport { get; set; }
        public string LastNameOnPassport { get; set; }
        public string PassportNumber { get; set; }
        public string PassportSex { get; set; }
        public DateTime? PassportDateOfBirth { get; set; }
        public string PassportPlaceOfBirth { get; set; }
        public string PassportIssuedBy { get; set; }
        public DateTime? PassportIssued { get; set; }
        public DateTime? PassportExpires { get; set; }
        public string PassportImageName { get; set; }
        /// <summary>
        /// The passport scan has the same name, Base64 and byte trio as the uploaded file.
        /// </summary>
        public string PassportImageBase64 { get; set; }
        public byte[] PassportImageBytes { get; set; }
    }
}
