// Stands in for the app's mobile API server (not available here): sign-in, account, profile,
// family, member info and push device endpoints (token, v1/account/...).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using RalviRix.Interfaces.Enums;
using RalviRix.Mobile.Models;
using RalviRix.Mobile.Models.Account;
using RalviRix.Mobile.Models.Questionnaires;
using static ApiServer.Server;

namespace ApiServer
{
    static class AccountApi
    {
        const string WrongPassword = "The user name or password is incorrect.";

        public static void Map(WebApplication app, State s)
        {
            On(app, s, "POST", "token", Access.Login, c =>
            {
                var grant = c.Field("grant_type");
                if (!string.IsNullOrEmpty(grant) && grant != "password")
                    return Json(new { error = "unsupported_grant_type" }, 400);
                var m = c.S.SignIn(c.Field("username"), c.Field("password"));
                return m == null ? Json(new { error = "invalid_grant", error_description = WrongPassword }, 400) : c.S.SignedIn(m);
            });
            On(app, s, "POST", "v1/account/belvonex/login", Access.Login, c =>
            {
                var d = c.Read<LoginDTO>();
                var m = c.S.SignIn(d.UserName, d.Password);
                return m == null ? Invalid(WrongPassword)
                    : m.EmailConfirmed ? c.S.SignedIn(m) : new LoginResultDTO { Result = LoginResult.EmailUnconfirmed, ErrorMessage = "Please confirm your e-mail address first." };
            });
            On(app, s, "POST", "v1/account/apple/login", Access.Login, c =>
            {
                var d = c.Read<LoginAppleDTO>();
                if (string.IsNullOrWhiteSpace(d.AppleId) || string.IsNullOrWhiteSpace(d.Token))
                    return Invalid("Sign in with Apple did not return an account.");
                var m = c.S.Members.FirstOrDefault(x => x.AppleId == d.AppleId) ?? (string.IsNullOrWhiteSpace(d.Email) ? null : c.S.Account(d.Email));
                if (m == null)
                {
                    var names = (d.Name ?? "Apple user").Split(' ', 2);
                    c.S.Members.Add(m = new Member { UserId = c.S.NextId(), FirstName = names[0], LastName = names.ElementAtOrDefault(1) ?? "",
                        Email = d.Email, UserName = d.Email ?? "apple-" + d.AppleId, EmailConfirmed = d.Email != null, AllowedContentPosting = true });
                }
                m.AppleId = d.AppleId;
                return c.S.SignedIn(m);
            });
            On(app, s, "POST", "v1/account/fb/login", Access.Login, c =>
            {
                var d = c.Read<LoginFacebookDTO>();
                var m = string.IsNullOrWhiteSpace(d.AccessToken) ? null : c.S.Members.FirstOrDefault(x => x.FacebookId != null && x.FacebookId == d.FacebookId);
                return m == null ? Invalid("No account is linked to this Facebook login.") : c.S.SignedIn(m);
            });
            On(app, s, "POST", "v1/account/belvonex/smslogin", Access.Login, c =>
            {
                var number = Digits(c.Read<LoginSMSDTO>().PhoneNumber);
                var found = c.S.Members.Where(x => x.UserName != null && number.Length >= 7 && Digits(x.PhoneNumber) == number).ToList();
                if (found.Count == 0)
                    return new LoginSMSResultDTO { Result = LoginSMSResult.InvalidPhoneNumber, Message = "No account uses this phone number." };
                if (found.Count > 1)
                    return new LoginSMSResultDTO { Result = LoginSMSResult.MoreThanOnePhoneNumberFound, Message = "More than one account uses this phone number. Please sign in with your user name." };
                var code = c.S.NewCode("sms:", found[0], TimeSpan.FromMinutes(10));
                c.S.Send("sms", found[0].PhoneNumber, $"Your ObreRo sign-in code is {code}");
                return new LoginSMSResultDTO { Result = LoginSMSResult.Success, Message = "We texted you a sign-in code.", UserName = found[0].UserName };
            });
            // The app saves interests and member info right after creating an account, so both
            // create calls sign the new member in.
            foreach (var path in new[] { "v1/account/belvonex/createaccount", "v1/account/create" })
            On(app, s, "POST", path, Access.Login, c =>
            {
                var error = Create(c, out var m);
                if (error != null)
                    return new CreateAccountAutologinResultDTO { ErrorMessage = error };
                var login = c.S.SignedIn(m);
                return new CreateAccountAutologinResultDTO { IsSuccess = true, AccessToken = login.AccessToken, ExpiresIn = login.ExpiresIn, UserName = m.UserName, UserId = m.UserId };
            });
            On(app, s, "POST", "v1/account/belvonex/confirmemail", Access.Login, c =>
            {
                var m = c.S.CheckCode("email:", c.Read<ConfirmEmailDTO>().Code, true);
                if (m == null)
                    return Fail(400, "The confirmation code is not valid or has expired.");
                m.EmailConfirmed = true;
                return new ConfirmEmailResultDTO { IsSuccess = true };
            });
            On(app, s, "POST", "v1/account/belvonex/forgotpassword", Access.Login, c =>
                SendResetCode(c) is { } error ? Fail(400, error) : Result(true));
            On(app, s, "POST", "v1/account/forgotpassword", Access.Login, c =>
                SendResetCode(c) is { } error ? new ForgotPasswordResultDTO { ErrorMessage = error } : new ForgotPasswordResultDTO { IsSuccess = true });
            On(app, s, "POST", "v1/account/verifycode", Access.Login, c =>
                c.S.CheckCode("reset:", c.Read<VerifyResetPasswordCodeDTO>().Code, false) == null
                    ? new VerifyResetPasswordCodeResultDTO { ErrorMessage = "The code is not valid or has expired." }
                    : new VerifyResetPasswordCodeResultDTO { IsSuccess = true });
            On(app, s, "POST", "v1/account/resetpassword", Access.Login, c =>
            {
                var d = c.Read<ResetPasswordDTO>();
                if (c.S.CheckCode("reset:", d.Code, false) == null)
                    return new ResetPasswordResultDTO { ErrorMessage = "The code is not valid or has expired." };
                if ((d.NewPassword ?? "").Length < 6)
                    return new ResetPasswordResultDTO { ErrorMessage = "Please choose a password of at least 6 characters." };
                var m = c.S.CheckCode("reset:", d.Code, true);
                m.Password = d.NewPassword;
                return new ResetPasswordResultDTO { IsSuccess = true, AccessToken = c.S.Token(m), ExpiresIn = State.ExpiresIn, UserName = m.UserName };
            });

            On(app, s, "GET", "v1/account/profile", Access.Member, c => c.S.Profile(c.Me));
            On(app, s, "POST", "v1/account/update", Access.Member, c =>
            {
                var d = c.Read<UpdateProfileDTO>();
                if (string.IsNullOrWhiteSpace(d.FirstName) || string.IsNullOrWhiteSpace(d.LastName) || d.Email?.Contains('@') != true)
                    return Fail(400, "First name, last name and a valid e-mail address are required.");
                if (c.S.Members.Any(x => x != c.Me && x.UserName != null && State.Same(x.Email, d.Email)))
                    return Fail(400, "Another account uses this e-mail address.");
                (c.Me.FirstName, c.Me.LastName, c.Me.Email, c.Me.PhoneNumber, c.Me.BirthDate) = (d.FirstName.Trim(), d.LastName.Trim(), d.Email.Trim(), d.PhoneNumber, d.BirthDate);
                return c.S.Profile(c.Me);
            });
            On(app, s, "POST", "v1/account/updatephoto", Access.Member, c =>
            {
                var d = c.Read<UpdateProfilePhotoDTO>();
                var bytes = d.ProfilePhotoBytes ?? (d.ProfilePhotoBase64 == null ? null : Convert.FromBase64String(d.ProfilePhotoBase64));
                if (bytes == null || bytes.Length == 0)
                    return Fail(400, "No photo was sent.");
                c.Me.PhotoUrl = c.S.Url(c.S.AddMedia(Path.GetFileName(d.PhotoFilename ?? "photo.jpg"), bytes));
                return c.S.Profile(c.Me);
            });
            On(app, s, "POST", "v1/account/updatetags", Access.Member, c =>
            {
                var known = c.S.Categories.SelectMany(x => x.Tags).Select(t => t.TagId).ToHashSet();
                c.Me.Tags = c.Read<UpdateTagsDTO>().TagIds.Where(known.Contains).Distinct().Select(id => new BasicTagDTO { TagId = id }).ToList();
                return c.S.Profile(c.Me);
            });
            On(app, s, "GET", "v1/account/memberinfo", Access.Member, c =>
            {
                if (!c.S.Host.HasPublishedMemberInfoQuestions || c.S.MemberInfo == null)
                    return null;
                var form = State.Copy<QuestionnaireDTO>(c.S.MemberInfo);
                form.Questions.ForEach(q => q.Value = State.AnswerText(q, c.Me.Answers.GetValueOrDefault(q.FormQuestionId)));
                return form;
            });
            On(app, s, "PATCH", "v1/account/memberinfo", Access.Member, c => SaveMemberInfo(c, c.Read<QuestionnaireResponseDTO>()));
            On(app, s, "GET", "v1/account/memberinfo/{guid}/files/{filename}", Access.Member, c =>
            {
                var file = c.Me.MemberInfoGuid.ToString() == (string)c.Http.Request.RouteValues["guid"]
                    ? c.Me.Answers.Values.FirstOrDefault(a => a.FileBytes != null && a.FileName == (string)c.Http.Request.RouteValues["filename"]) : null;
                return file == null ? null : Results.File(file.FileBytes, "application/octet-stream", file.FileName);
            });
            On(app, s, "POST", "v1/account/family/add", Access.Member, c =>
            {
                var d = c.Read<AddFamilyMemberDTO>();
                if (string.IsNullOrWhiteSpace(d.FirstName) || string.IsNullOrWhiteSpace(d.LastName) || d.Email?.Contains('@') == false)
                    return Fail(400, "A first name, a last name and a valid e-mail address are required.");
                var m = new Member { UserId = c.S.NextId(), OwnerId = c.Me.UserId, FirstName = d.FirstName.Trim(), LastName = d.LastName.Trim(),
                    Email = d.Email, BirthDate = d.BirthDate, ManageFamily = d.CanManageFamily };
                c.S.Members.Add(m);
                return State.Copy<FamilyMemberDTO>(m);
            });
            On(app, s, "DELETE", "v1/account/family/{id:int}/remove", Access.Member, c =>
            {
                var m = c.S.Members.FirstOrDefault(x => x.UserId == c.Id("id") && x.OwnerId == c.Me.UserId);
                if (m == null)
                    return null;
                Remove(c.S, m);
                return Result(true);
            });
            On(app, s, "POST", "v1/account/registerdevice", Access.Member, c =>
            {
                var d = c.Read<RegisterDeviceDTO>();
                if (string.IsNullOrWhiteSpace(d.ExternalDeviceHandle))
                    return Fail(400, "The device handle is required.");
                c.S.Members.ForEach(m => m.Devices.Remove(d.ExternalDeviceHandle));
                c.Me.Devices.Add(d.ExternalDeviceHandle);
                return RegisterDeviceResultDTO.Success(Guid.NewGuid());
            });
            On(app, s, "POST", "v1/account/unregisterdevice", Access.Member, c =>
                c.Me.Devices.Remove(c.Read<RemoveDeviceDTO>().ExternalDeviceHandle ?? "")
                    ? RemoveDeviceResultDTO.Success() : RemoveDeviceResultDTO.Error("This device is not registered."));
            On(app, s, "POST", "v1/account/permanentlydelete", Access.Member, c =>
            {
                c.S.Family(c.Me).ForEach(m => Remove(c.S, m));
                c.S.Send("email", c.Me.Email, "Your ObreRo account and your family members' data have been deleted.");
                return Result(true);
            });
        }

        static LoginResultDTO Invalid(string message) => new LoginResultDTO { Result = LoginResult.InvalidCredentials, ErrorMessage = message };

        /// <summary>The last ten digits of a phone number, so "+1 (212) 555-0142" matches "2125550142".</summary>
        static string Digits(string phone)
        {
            var digits = new string((phone ?? "").Where(char.IsDigit).ToArray());
            return digits.Length > 10 ? digits.Substring(digits.Length - 10) : digits;
        }

        static string Create(Call c, out Member m)
        {
            var d = c.Read<CreateAccountDTO>();
            m = null;
            var error = new[] { d.FirstName, d.LastName, d.EmailAddress, d.MobileNumber, d.Username, d.Password }.Any(string.IsNullOrWhiteSpace)
                ? "Please fill in every field."
                : !d.EmailAddress.Contains('@') ? "Please enter a valid e-mail address."
                : c.S.Account(d.Username) != null ? "This user name is already taken."
                : c.S.Account(d.EmailAddress) != null ? "An account with this e-mail address already exists." : null;
            if (error != null)
                return error;
            c.S.Members.Add(m = new Member
            {
                UserId = c.S.NextId(), FirstName = d.FirstName.Trim(), LastName = d.LastName.Trim(), Email = d.EmailAddress.Trim(), PhoneNumber = d.MobileNumber,
                UserName = d.Username.Trim(), Password = d.Password, BirthDate = d.Birthdate.Date, AllowedContentPosting = true,
                Tags = (d.TagIds ?? Enumerable.Empty<int>()).Select(id => new BasicTagDTO { TagId = id }).ToList()
            });
            var code = c.S.NewCode("email:", m, TimeSpan.FromDays(2));
            c.S.Send("email", m.Email, $"Welcome to ObreRo, {m.FirstName}! Confirm your e-mail address with the code {code}");
            return null;
        }

        static string SendResetCode(Call c)
        {
            var m = c.S.Account(c.Read<ForgotPasswordDTO>().EmailAddress);
            if (m == null || m.Email == null)
                return "No account uses this e-mail address.";
            var code = c.S.NewCode("reset:", m, TimeSpan.FromMinutes(30));
            c.S.Send("email", m.Email, $"Use the code {code} to choose a new ObreRo password. It is valid for 30 minutes.");
            return null;
        }

        static void Remove(State s, Member m)
        {
            s.Members.Remove(m);
            s.Registrations.RemoveAll(r => r.UserId == m.UserId);
            s.Stories.RemoveAll(x => x.UserID == m.UserId);
            s.Comments.RemoveAll(x => x.UserID == m.UserId);
            foreach (var token in s.Tokens.Where(t => t.Value == m.UserId).Select(t => t.Key).ToList())
                s.Tokens.Remove(token);
        }

        /// <summary>
        /// Checks every answer against the host's form, then stores them: files and the passport
        /// image are kept (an unchanged file answer keeps the earlier file), passport fields go to the profile.
        /// </summary>
        static SimpleApiResultDTO SaveMemberInfo(Call c, QuestionnaireResponseDTO d)
        {
            var form = c.S.MemberInfo;
            if (form == null || d.FormId != form.FormId)
                return Result(false, "This form is no longer current. Please reload it.");
            var answers = (d.Answers ?? new()).Where(a => a != null).ToList();
            foreach (var a in answers)
            {
                var q = form.Questions.FirstOrDefault(x => x.FormQuestionId == a.FormQuestionId);
                if (q == null)
                    return Result(false, "An answer does not belong to this form.");
                if (a.Options?.FirstOrDefault(o => q.Options?.Contains(o) != true) is { } bad)
                    return Result(false, $"\"{bad}\" is not an option of \"{q.Name}\".");
                var old = c.Me.Answers.GetValueOrDefault(q.FormQuestionId);
                if (a.FileBase64 != null)
                    a.FileBytes = Convert.FromBase64String(a.FileBase64);
                else if (a.FileBytes == null && old?.FileName == a.FileName)
                    a.FileBytes = old?.FileBytes;
            }
            if (State.Unanswered(form, answers) is { } missing)
                return Result(false, missing);
            foreach (var a in answers)
            {
                if (form.Questions.First(x => x.FormQuestionId == a.FormQuestionId).QuestionType == QuestionType.Passport)
                {
                    var me = c.Me;
                    (me.PassportStatus, me.PassportNumber, me.FirstNameOnPassport, me.MiddleNameOnPassport, me.LastNameOnPassport) =
                        ((PassportStatus)(int)(a.PassportStatus ?? UserPassportStatus.NotSpecified), a.PassportNumber, a.FirstNameOnPassport, a.MiddleNameOnPassport, a.LastNameOnPassport);
                    (me.PassportSex, me.PassportDateOfBirth, me.PassportPlaceOfBirth, me.PassportIssuedBy, me.PassportIssued, me.PassportExpires) =
                        (a.PassportSex, a.PassportDateOfBirth, a.PassportPlaceOfBirth, a.PassportIssuedBy, a.PassportIssued, a.PassportExpires);
                    var image = a.PassportImageBytes ?? (a.PassportImageBase64 == null ? null : Convert.FromBase64String(a.PassportImageBase64));
                    if (image != null)
                        me.PassportImageUrl = c.S.Url(c.S.AddMedia(Path.GetFileName(a.PassportImageName ?? "passport.jpg"), image));
                }
                a.FileBase64 = a.PassportImageBase64 = null;
                a.PassportImageBytes = null;
                c.Me.Answers[a.FormQuestionId] = a;
            }
            return Result(true);
        }
    }
}
