/*
 * Holds a passport answer: status, issuer, names, number, sex, birth and expiry dates, and a local
 * image path, each setter raising change notification through SetProperty. BuildResponseDTOAsync
 * copies these into a response and reads the image file into base64 at that moment, while Load
 * does the reverse but restores only the image name as the path. Snapshot and Revert reuse the
 * same pair: the snapshot is a full response DTO built from the current values, and Revert loads
 * it back.
 */
using ObreRo.Systems;
using RedCorners;
using RalviRix.Interfaces.Enums;
using RalviRix.Mobile.Models.Questionnaires;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.IO;

namespace ObreRo.ViewModels
{
    public class QuestionPassportViewModel : QuestionViewModelBase
    {
        QuestionResponseDTO snapshot;

        public QuestionPassportViewModel(QuestionDTO model, int userId) : base(model, userId)
        {
        }

        public UserPassportStatus UserPassportStatus { get { return _userPassportStatus; } set { SetProperty(ref _userPassportStatus, value); } }
        UserPassportStatus _userPassportStatus;
        /// <summary>
        /// Only these two statuses are offered for selection.
        /// </summary>
        public UserPassportStatus[] UserPassportStatusOptions { get; } = new UserPassportStatus[] { UserPassportStatus.Active, UserPassportStatus.Expired };

        public string PassportIssuedBy { get { return _passportIssuedBy; } set { SetProperty(ref _passportIssuedBy, value); } }
        string _passportIssuedBy;

        public string FirstName { get { return _firstName; } set { SetProperty(ref _firstName, value); } }
        string _firstName;
        public string MiddleName { get { return _middleName; } set { SetProperty(ref _middleName, value); } }
        string _middleName;
        public string LastName { get { return _lastName; } set { SetProperty(ref _lastName, value); } }
        string _lastName;

        public string PassportNumber { get { return _passportNumber; } set { SetProperty(ref _passportNumber, value); } }
        string _passportNumber;

        public string Sex { get { return _sex; } set { SetProperty(ref _sex, value); } }
        string _sex;

        /// <summary>
        /// Parts are joined with single spaces even when null, so "Ana", no middle name and "Li"
        /// give "Ana  Li".
        /// </summary>
        public string FullName { get { return FirstName + " " + MiddleName + " " + LastName; } }

        public DateTime? DateOfBirthNullable { get { return _dateOfBirthNullable; } set { SetProperty(ref _dateOfBirthNullable, value); } }
        DateTime? _dateOfBirthNullable;

        public DateTime? DateOfExpirationNullable { get { return _dateofExpirationNullable; } set { SetProperty(ref _dateofExpirationNullable, value); } }
        DateTime? _dateofExpirationNullable;

        public string PassportImageUrl { get { return _passportImageUrl; } set { SetProperty(ref _passportImageUrl, value); } }
        string _passportImageUrl;

        /// <summary>
        /// Empty when the path is null or no file exists there.
        /// </summary>
        public string FileName { get {
                if (File.Exists(PassportImageUrl))
                    return Path.GetFileName(PassportImageUrl);
                return "";
            } }

        /// <summary>
        /// An answer needs a positive status, an issuer, at least one of the three names, a number,
        /// a birth date and an image path; sex and expiry date are optional.
        /// </summary>
        public override bool HasResponse
        {
            get
            {
                // The zero (default) status counts as unanswered.
                if (UserPassportStatus <= 0) return false;
                if (!PassportIssuedBy.HasValue()) return false;
                if (!FirstName.HasValue() && !MiddleName.HasValue() && !LastName.HasValue()) return false;
                if (!PassportNumber.HasValue()) return false;
                if (!DateOfBirthNullable.HasValue) return false;
                if (!PassportImageUrl.HasValue()) return false;

                return true;
            }
        }

        protected override async Task BuildResponseDTOAsync(QuestionResponseDTO dto)
        {
            dto.PassportStatus = UserPassportStatus;
            dto.PassportIssuedBy = PassportIssuedBy;
            dto.FirstNameOnPassport = FirstName;
            dto.MiddleNameOnPassport = MiddleName;
            dto.LastNameOnPassport = LastName;
            dto.PassportNumber = PassportNumber;
            dto.PassportSex = Sex;
            dto.PassportDateOfBirth = DateOfBirthNullable;
            dto.PassportExpires = DateOfExpirationNullable;
            dto.PassportImageName = PassportImageUrl;
            // The image content is read from the file when the response is built, not when the
            // image was picked.
            dto.PassportImageBase64 = await MediaSystem.Instance.LoadBase64Async(PassportImageUrl);

            // The base class runs after the passport fields are set.
            await base.BuildResponseDTOAsync(dto);
        }
        public override string ToString()
        {
            return
                $"Passport Status: {UserPassportStatus}\n" +
                $"Issued By: {PassportIssuedBy}\n" +
                $"First Name: {FirstName}\n" +
                $"Middle Name: {MiddleName}\n" +
                $"Last Name: {LastName}\n" +
                $"Passport Number: {PassportNumber}\n" +
                $"Sex: {Sex}\n" +
                $"Date of Birth: {DateOfBirthNullable}\n" +
                $"Date of Expiration: {DateOfExpirationNullable}\n";
        }

        /// <summary>
        /// As async void, Snapshot returns to its caller before the response is built; the snapshot
        /// field is assigned first and filled as the awaits complete.
        /// </summary>
        public override async void Snapshot()
        {
            base.Snapshot();
            snapshot = new QuestionResponseDTO();
            await BuildResponseDTOAsync(snapshot);
        }
        public override void Revert()
        {
            // Without a snapshot the fields stay as they are; clearing it afterwards makes a
            // second Revert change nothing here.
            if (snapshot != null)
                Load(snapshot);
            snapshot = null;
            base.Revert();
        }

        protected override void Load(QuestionResponseDTO dto)
        {
            base.Load(dto);
            // The base class still gets a null dto; the passport fields then keep their values.
            if (dto == null) return;
            // A missing status becomes the default value, which HasResponse treats as unanswered.
            UserPassportStatus = dto.PassportStatus.GetValueOrDefault();
            PassportIssuedBy = dto.PassportIssuedBy;
            FirstName = dto.FirstNameOnPassport;
            MiddleName = dto.MiddleNameOnPassport;
            LastName = dto.LastNameOnPassport;
            PassportNumber = dto.PassportNumber;
            Sex = dto.PassportSex;
            DateOfBirthNullable = dto.PassportDateOfBirth;
            DateOfExpirationNullable = dto.PassportExpires;
            // The stored image name becomes the path, so FileName is empty unless a file exists at
            // that name.
            PassportImageUrl = dto.PassportImageName;
        }

        public Xamarin.Forms.Command UploadCommand
        {
            get
            {
                return new Xamarin.Forms.Command(async () =>
                {
                    var imagePath = await MediaSystem.Instance.GetImageAsync();
                    if (imagePath == null) return;
                    // A path that is not an existing file is ignored and the old image stays,
                    // though UpdateProperties still runs.
                    if(File.Exists(imagePath))
                        PassportImageUrl = imagePath;

                    UpdateProperties();
                });
            }
        }
        public Xamarin.Forms.Command ResetCommand
        {
            get
            {
                return new Xamarin.Forms.Command(() =>
                {
                    // Only the image is cleared; every text and date field stays.
                    PassportImageUrl = null;
                    UpdateProperties();
                });
            }
        }
    }
}
