// Stands in for the app's mobile API server (not available here): the state it keeps in memory,
// loaded at start from seed.json beside it, and the rules shared by its endpoints.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using RalviRix.Interfaces.Enums;
using RalviRix.Mobile.Models;
using RalviRix.Mobile.Models.Account;
using RalviRix.Mobile.Models.Categories;
using RalviRix.Mobile.Models.Comments;
using RalviRix.Mobile.Models.Opportunities;
using RalviRix.Mobile.Models.Organizations;
using RalviRix.Mobile.Models.Questionnaires;
using RalviRix.Mobile.Models.Stories;

namespace ApiServer
{
    /// <summary>An account, or a family member (OwnerId set, no user name: cannot sign in).</summary>
    public class Member : UserProfileDTO
    {
        public string UserName, Password, AppleId, FacebookId;
        public int? OwnerId;
        public bool EmailConfirmed;
        public Guid MemberInfoGuid = Guid.NewGuid();
        public Dictionary<int, QuestionResponseDTO> Answers = new Dictionary<int, QuestionResponseDTO>();
        /// <summary>"type:id" of blocked content, type as BlockedContentType (10 story, 20 comment, 30 user).</summary>
        public HashSet<string> Blocks = new HashSet<string>();
        public List<string> Devices = new List<string>();
        public string Name => FirstName + " " + LastName;
    }

    public class Opportunity : OpportunityDTO
    {
        public string PictureThumbUrl;
        public List<int> LeaderIds = new List<int>();
        public bool RequiresApproval;
        public int? MaxPeople;
    }

    public class Registration
    {
        public int Id, OpportunityId, UserId;
        public RegistrationStatus Status;
        public bool AllTimeSlots, CheckedIn;
        public List<RegistrationSlot> Slots = new List<RegistrationSlot>();
        public QuestionnaireResponseDTO MasterAnswers, OpportunityAnswers;
        public bool Active => Status != RegistrationStatus.Cancelled && Status != RegistrationStatus.Declined;
    }

    public class RegistrationSlot
    {
        public int Id;
        public string SlotCode;
        public bool Cancelled, CheckedIn;
    }

    public class MediaFile
    {
        public int Id;
        public string Name, ContentType;
        public byte[] Bytes;
    }

    public class State
    {
        public OrganizationDTO Host;
        public QuestionnaireDTO MemberInfo;
        public List<OrganizationDTO> Organizations;
        public List<CategoryDTO> Categories;
        public List<Member> Members;
        public List<Opportunity> Opportunities;
        public List<Registration> Registrations;
        public List<StoryDTO> Stories;
        public List<CommentWithoutRepliesDTO> Comments;

        public const int ExpiresIn = 14 * 24 * 3600;
        public string BaseUrl;
        public List<MediaFile> Media = new List<MediaFile>();
        public Dictionary<string, int> Tokens = new Dictionary<string, int>();
        public Dictionary<string, (int UserId, DateTime Expires)> Codes = new Dictionary<string, (int, DateTime)>();
        public Dictionary<(int Project, int User), int> LastRead = new Dictionary<(int, int), int>();
        public HashSet<string> Flags = new HashSet<string>();
        public Dictionary<string, string> Sent = new Dictionary<string, string>();
        int lastId = 1000;

        /// <summary>
        /// Reads the seed: every date in it moves by whole days so that its "SeedDate" becomes today,
        /// "~/" becomes the server's URL, and each picture named "~/media/NAME.png" is drawn.
        /// </summary>
        public static State Load(string path, string baseUrl)
        {
            var text = File.ReadAllText(path);
            var seedDate = DateTime.Parse(Regex.Match(text, "\"SeedDate\"\\s*:\\s*\"([0-9-]+)\"").Groups[1].Value, CultureInfo.InvariantCulture);
            var shift = DateTime.UtcNow.Date - seedDate.Date;
            text = Regex.Replace(text, @"(\d{4}-\d\d-\d\d)T", m => DateTime.ParseExact(m.Groups[1].Value, "yyyy-MM-dd",
                CultureInfo.InvariantCulture).Add(shift).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "T");
            text = text.Replace("~/", baseUrl);
            var s = JsonConvert.DeserializeObject<State>(text);
            s.BaseUrl = baseUrl;
            foreach (var name in Regex.Matches(text, Regex.Escape(baseUrl) + @"media/([\w.-]+\.png)").Select(m => m.Groups[1].Value).Distinct())
                s.Media.Add(new MediaFile { Id = s.Media.Count + 1, Name = name, ContentType = "image/png", Bytes = Png(name) });
            var tags = s.Categories.SelectMany(c => c.Tags).ToList();
            foreach (var o in s.Opportunities)
            {
                o.OrganizationName = s.Organization(o.OrganizationId)?.Name;
                o.Url = baseUrl + "share/opportunities/" + o.OpportunityId;
                foreach (var t in o.Tags ?? new List<OpportunityTagDTO>())
                    t.Name = tags.First(x => x.TagId == t.TagId).Name;
            }
            foreach (var story in s.Stories)
                foreach (var image in story.Images)
                    image.MediaID = s.Media.First(m => s.Url(m) == image.Url).Id;
            s.Comments.ForEach(c => c.Active = true);
            return s;
        }

        public int NextId() => ++lastId;

        /// <summary>Writes a text, e-mail or push to the console instead of sending it.</summary>
        public void Send(string channel, string to, string text)
        {
            Console.WriteLine($"[{channel} to {to}] {text}");
            Sent[to] = text;
        }

        public Member Member(int id) => Members.FirstOrDefault(m => m.UserId == id);
        public Opportunity Opp(int id) => Opportunities.FirstOrDefault(o => o.OpportunityId == id);
        public OrganizationDTO Organization(int id) => id == Host.OrganizationId ? Host : Organizations.FirstOrDefault(o => o.OrganizationId == id);
        /// <summary>The member first, then the family members the member manages.</summary>
        public List<Member> Family(Member m) => Members.Where(x => x.UserId == m.UserId || x.OwnerId == m.UserId).OrderBy(x => x.OwnerId != null).ToList();
        public Member Account(string nameOrEmail) => Members.FirstOrDefault(m => m.UserName != null && nameOrEmail != null
            && (Same(m.UserName, nameOrEmail.Trim()) || Same(m.Email, nameOrEmail.Trim())));
        public Registration Reg(int opportunityId, int userId) => Registrations.LastOrDefault(r => r.OpportunityId == opportunityId && r.UserId == userId);
        public static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        public static T Copy<T>(object o) => JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(o));

        public string Token(Member m)
        {
            var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();
            Tokens[token] = m.UserId;
            return token;
        }

        public LoginResultDTO SignedIn(Member m) => new LoginResultDTO
        {
            Result = LoginResult.Success, AccessToken = Token(m), ExpiresIn = ExpiresIn, UserName = m.UserName, UserId = m.UserId.ToString()
        };

        /// <summary>A six-digit code for kind ("sms:", "reset:", "email:"), valid for the given time.</summary>
        public string NewCode(string kind, Member m, TimeSpan valid)
        {
            string code;
            do code = RandomNumberGenerator.GetInt32(1000000).ToString("D6");
            while (Codes.ContainsKey(kind + code));
            Codes[kind + code] = (m.UserId, DateTime.UtcNow + valid);
            return code;
        }

        /// <summary>The member a valid code belongs to; use takes the code so it works once.</summary>
        public Member CheckCode(string kind, string code, bool use)
        {
            var key = kind + code?.Trim();
            if (!Codes.TryGetValue(key, out var entry) || entry.Expires < DateTime.UtcNow)
                return null;
            if (use)
                Codes.Remove(key);
            return Member(entry.UserId);
        }

        /// <summary>By user name or e-mail, with the password or an unused SMS code texted to the member.</summary>
        public Member SignIn(string user, string password)
        {
            var m = Account(user);
            if (m == null || string.IsNullOrEmpty(password))
                return null;
            if (m.Password == password)
                return m;
            return CheckCode("sms:", password, false) == m ? CheckCode("sms:", password, true) : null;
        }

        public bool Hidden(Member viewer, BlockedContentType type, int id, int? author) => viewer != null
            && (viewer.Blocks.Contains($"{(int)type}:{id}") || viewer.Blocks.Contains($"{(int)BlockedContentType.User}:{author}"));

        public string Url(MediaFile m) => BaseUrl + "media/" + m.Name;

        public MediaFile AddMedia(string fileName, byte[] bytes)
        {
            var id = NextId();
            var name = id + "-" + Regex.Replace(Path.GetFileName(fileName ?? "") is { Length: > 0 } f ? f : "file", @"[^\w.-]", "_");
            var type = Path.GetExtension(name).ToLowerInvariant() switch
            {
                ".png" => "image/png", ".jpg" or ".jpeg" => "image/jpeg", ".gif" => "image/gif", ".pdf" => "application/pdf", _ => "application/octet-stream"
            };
            var media = new MediaFile { Id = id, Name = name, ContentType = type, Bytes = bytes };
            Media.Add(media);
            return media;
        }

        public UserProfileDTO Profile(Member m)
        {
            var profile = Copy<UserProfileDTO>(m);
            profile.FamilyMembers = Members.Where(x => x.OwnerId == m.UserId).Select(Copy<FamilyMemberDTO>).ToList();
            return profile;
        }

        /// <summary>An answer as QuestionDTO.Value shows it: text, option titles joined by commas, a file name.</summary>
        public static string AnswerText(QuestionDTO q, QuestionResponseDTO a) => a == null ? null : q.QuestionType switch
        {
            QuestionType.FileUpload => a.FileName,
            QuestionType.Passport => a.PassportNumber,
            _ => a.Options?.Count > 0 ? string.Join(",", a.Options) : a.Value
        };

        /// <summary>The first required question without an answer, as a message; null when all are answered.</summary>
        public static string Unanswered(QuestionnaireDTO form, IEnumerable<QuestionResponseDTO> answers) =>
            form?.Questions?.FirstOrDefault(q => q.Required && string.IsNullOrWhiteSpace(AnswerText(q,
                answers?.FirstOrDefault(a => a?.FormQuestionId == q.FormQuestionId)))) is { } missing ? $"Please answer \"{missing.Name}\"." : null;

        /// <summary>A small gradient picture whose colour comes from the name, for the seed's images.</summary>
        static byte[] Png(string name)
        {
            uint hash = 2166136261;
            foreach (var ch in name)
                hash = (hash ^ ch) * 16777619;
            const int w = 120, h = 80;
            var raw = new byte[h * (w * 3 + 1)];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    for (int k = 0; k < 3; k++)
                        raw[y * (w * 3 + 1) + 1 + x * 3 + k] = (byte)((64 + ((hash >> (8 * k)) & 0xBF)) * (2 * h + w - y - x / 2) / (2 * h + w));
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            void Chunk(string type, byte[] data)
            {
                var body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
                var number = new byte[4];
                BinaryPrimitives.WriteInt32BigEndian(number, data.Length);
                png.Write(number);
                png.Write(body);
                uint crc = 0xFFFFFFFF;
                foreach (var b in body)
                    crc = (crc >> 8) ^ Step((crc ^ b) & 0xFF);
                BinaryPrimitives.WriteUInt32BigEndian(number, ~crc);
                png.Write(number);
            }
            var header = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(header, w);
            BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), h);
            header[8] = 8;
            header[9] = 2;
            Chunk("IHDR", header);
            var packed = new MemoryStream();
            using (var z = new ZLibStream(packed, CompressionLevel.Optimal, true))
                z.Write(raw);
            Chunk("IDAT", packed.ToArray());
            Chunk("IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        /// <summary>The CRC-32 table entry for one byte value.</summary>
        static uint Step(uint v)
        {
            for (int k = 0; k < 8; k++)
                v = (v & 1) != 0 ? 0xEDB88320 ^ (v >> 1) : v >> 1;
            return v;
        }
    }
}
