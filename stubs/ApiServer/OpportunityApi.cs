// Stands in for the app's mobile API server (not available here): organizations, categories,
// opportunity search and details, registrations, time slots and check-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json.Linq;
using RalviRix.Interfaces;
using RalviRix.Interfaces.Enums;
using RalviRix.Mobile.Models.Opportunities;
using static ApiServer.Server;

namespace ApiServer
{
    static class OpportunityApi
    {
        public static void Map(WebApplication app, State s)
        {
            On(app, s, "GET", "v1/organizations/host", Access.Anyone, c => c.S.Host);
            On(app, s, "GET", "v1/organizations", Access.Anyone, c => c.S.Organizations);
            On(app, s, "GET", "v1/categories", Access.Anyone, c => c.S.Categories);
            On(app, s, "GET", "v1/opportunities", Access.Anyone, Search);
            On(app, s, "GET", "v1/opportunities/recommended", Access.Anyone, c =>
            {
                var mine = c.Me?.Tags?.Select(t => t.TagId).ToHashSet() ?? new HashSet<int>();
                return Page(c.S.Opportunities.Where(o => Open(c.S, o) && (c.Me == null || c.S.Reg(o.OpportunityId, c.Me.UserId)?.Active != true))
                    .Select(o => (o, score: o.Tags?.Count(t => mine.Contains(t.TagId)) ?? 0))
                    .Where(p => mine.Count == 0 || p.score > 0).OrderByDescending(p => p.score).ThenBy(p => Start(p.o))
                    .Select(p => Result(c.S, p.o, c.Me, c.Me?.UserId)), 1, 10);
            });
            On(app, s, "GET", "v1/opportunities/{id:int}", Access.Anyone, c => c.S.Opp(c.Id("id")) is { } o ? Details(c.S, o, c.Me) : null);
            On(app, s, "GET", "v1/account/opportunities", Access.Member, AccountOpportunities);
            On(app, s, "GET", "v1/account/opportunities/{id:int}/registrations", Access.Member, Registrations);
            On(app, s, "POST", "v1/opportunities/{id:int}/register/{userId:int?}", Access.Member, Register);
            On(app, s, "POST", "v1/opportunities/{id:int}/updatetimeslots/{userId:int}", Access.Member, UpdateTimeSlots);
            On(app, s, "POST", "v1/opportunities/{id:int}/cancel/{userId:int?}", Access.Member, c =>
            {
                var o = c.S.Opp(c.Id("id"));
                var reg = o == null || Ended(o) ? null : c.S.Family(c.Me).Where(m => m.UserId == (c.OptionalId("userId") ?? c.Me.UserId))
                    .Select(m => c.S.Reg(o.OpportunityId, m.UserId)).FirstOrDefault();
                if (reg?.Active != true)
                    return new OpportunityCancelResultDTO();
                reg.Status = RegistrationStatus.Cancelled;
                return new OpportunityCancelResultDTO { Success = true };
            });
            On(app, s, "POST", "v1/opportunities/{id:int}/canceltimeslot/{scheduleId:int}", Access.Member, c =>
            {
                var o = c.S.Opp(c.Id("id"));
                var id = c.Id("scheduleId");
                var reg = o == null ? null : c.S.Family(c.Me).Select(m => c.S.Reg(o.OpportunityId, m.UserId))
                    .FirstOrDefault(r => r?.Active == true && r.Slots.Any(x => x.Id == id && !x.Cancelled));
                if (reg == null)
                    return new OpportunityCancelResultDTO();
                reg.Slots.First(x => x.Id == id).Cancelled = true;
                reg.AllTimeSlots = false;
                if (Schedules(o, reg).Count == 0)
                    reg.Status = RegistrationStatus.Cancelled;
                return new OpportunityCancelResultDTO { Success = true };
            });
            On(app, s, "POST", "v1/opportunities/{id:int}/checkIn", Access.Member, CheckIn);
        }

        static DateTime Now => DateTime.UtcNow;
        static DateTimeOffset Start(Opportunity o) => o.StartDate ?? DateTimeOffset.MaxValue;
        static bool Ended(Opportunity o) => o.EndDate is { } end && end.UtcDateTime < Now;
        static IEnumerable<OpportunityTimeSlotDTO> Slots(Opportunity o) => o.TimeSlots ?? Enumerable.Empty<OpportunityTimeSlotDTO>();
        static OpportunityTimeSlotDTO Slot(Opportunity o, string code) => Slots(o).FirstOrDefault(t => t.SlotCode == code);
        /// <summary>Slot times are local to the opportunity, whose start date carries the offset.</summary>
        static DateTime Utc(Opportunity o, DateTime local) =>
            new DateTimeOffset(DateTime.SpecifyKind(local, DateTimeKind.Unspecified), o.StartDate?.Offset ?? TimeSpan.Zero).UtcDateTime;
        static bool Upcoming(Opportunity o, OpportunityTimeSlotDTO t) => Window(o, t).End >= Now;

        /// <summary>Check-in runs from 30 minutes before the start to 60 after the end, of the slot or else of the opportunity.</summary>
        static (DateTime? Start, DateTime? End) Window(Opportunity o, OpportunityTimeSlotDTO t)
        {
            if (t != null)
                return ProjectScheduleHelper.CalculateCheckInWindow(Utc(o, t.StartTime), Utc(o, t.EndTime));
            if (o.StartDate == null || o.EndDate == null)
                return (null, null);
            return ProjectScheduleHelper.CalculateCheckInWindow(o.StartDate.Value, o.EndDate.Value);
        }

        static void Count(State s, Opportunity o)
        {
            var active = s.Registrations.Where(r => r.OpportunityId == o.OpportunityId && r.Active).ToList();
            o.PeopleRegistered = active.Count;
            foreach (var t in Slots(o))
                t.PeopleRegistered = active.Count(r => r.Slots.Any(x => x.SlotCode == t.SlotCode && !x.Cancelled));
        }

        static string ClosedReason(State s, Opportunity o)
        {
            Count(s, o);
            var open = Slots(o).Where(t => Upcoming(o, t)).ToList();
            return o.IsPostponed ? o.PostponedMessage ?? "This opportunity has been postponed."
                : Ended(o) ? "This opportunity has ended."
                : Slots(o).Any() && open.Count == 0 ? "There are no upcoming time slots."
                : open.Count > 0 && open.All(t => t.Full) ? "Every upcoming time slot is full."
                : o.MaxPeople <= o.PeopleRegistered ? "This opportunity is full." : null;
        }

        static bool Open(State s, Opportunity o) => ClosedReason(s, o) == null;

        static OpportunityDTO Details(State s, Opportunity o, Member viewer)
        {
            var d = State.Copy<OpportunityDTO>(o);
            d.RegistrationClosedReason = ClosedReason(s, o);
            d.RegistrationOpen = d.RegistrationClosedReason == null;
            d.PeopleRegistered = o.PeopleRegistered;
            d.TimeSlots = Slots(o).Where(t => Upcoming(o, t)).ToList();
            d.CanCheckIn = viewer != null && o.LeaderIds.Contains(viewer.UserId);
            return d;
        }

        /// <summary>Past approved registrations count as completed.</summary>
        static RegistrationStatus Status(Opportunity o, Registration r) =>
            r.Status == RegistrationStatus.Approved && Ended(o) ? RegistrationStatus.Completed : r.Status;

        static List<OpportunityRegistrationScheduleDTO> Schedules(Opportunity o, Registration r) => r.Slots.Where(x => !x.Cancelled)
            .Select(x => (x, t: Slot(o, x.SlotCode))).Where(p => p.t != null && Upcoming(o, p.t)).OrderBy(p => p.t.StartTime)
            .Select(p =>
            {
                var window = Window(o, p.t);
                return new OpportunityRegistrationScheduleDTO
                {
                    RegistrationScheduleId = p.x.Id, SlotCode = p.t.SlotCode, TimeSlot = p.t.StartTime, StartTime = p.t.StartTime, EndTime = p.t.EndTime,
                    CheckInStart = window.Start, CheckInEnd = window.End, CheckedIn = p.x.CheckedIn
                };
            }).ToList();

        /// <summary>An opportunity as a list card, with the registration of userId (the viewer or a family member).</summary>
        static OpportunitySearchResultDTO Result(State s, Opportunity o, Member viewer, int? userId)
        {
            var r = State.Copy<OpportunitySearchResultDTO>(o);
            r.CanCheckIn = viewer != null && o.LeaderIds.Contains(viewer.UserId);
            if (userId != null && s.Reg(o.OpportunityId, userId.Value) is { } reg)
            {
                r.RegistrationStatus = Status(o, reg);
                r.CheckedIn = reg.CheckedIn;
                r.RegisterdForUpcomingTimeSlots = Schedules(o, reg);
                if (reg.Slots.Count == 0 && reg.Status == RegistrationStatus.Approved)
                    (r.CheckInStart, r.CheckInEnd) = Window(o, null);
            }
            return r;
        }

        static object Search(Call c)
        {
            // The query binds to the filter DTO by its property names; repeated keys make lists.
            var query = new JObject();
            foreach (var (key, values) in c.Http.Request.Query)
                if (typeof(OpportunitiesSearchFilters).GetProperty(key) is { } p)
                    query[key] = p.PropertyType != typeof(string) && typeof(IEnumerable).IsAssignableFrom(p.PropertyType)
                        ? new JArray(values.ToArray()) : (JToken)values.ToString();
            var f = query.ToObject<OpportunitiesSearchFilters>();
            var mine = c.Me?.Tags?.Select(t => t.TagId).ToHashSet() ?? new HashSet<int>();
            IEnumerable<Opportunity> list = c.S.Opportunities.Where(o => Matches(c.S, o, f));
            list = f.sort switch
            {
                "relevant" => list.OrderByDescending(o => o.Tags?.Count(t => mine.Contains(t.TagId)) ?? 0).ThenBy(Start),
                "newest" => list.OrderByDescending(o => o.OpportunityId),
                "popular" => list.OrderByDescending(o => { Count(c.S, o); return o.PeopleRegistered; }).ThenBy(Start),
                "random" => list.OrderBy(o => HashCode.Combine(o.OpportunityId, Now.Date)),
                _ => list.OrderBy(Start)
            };
            return Page(list.Select(o => Result(c.S, o, c.Me, c.Me?.UserId)), c.QueryInt("page"), c.QueryInt("pageSize"));
        }

        static bool Matches(State s, Opportunity o, OpportunitiesSearchFilters f)
        {
            var tags = o.Tags?.ToList() ?? new List<OpportunityTagDTO>();
            var categories = s.Categories.Where(x => x.Tags.Any(t => tags.Any(y => y.TagId == t.TagId))).Select(x => x.CategoryId).ToList();
            var text = string.Join(" ", new[] { o.Name, o.Description, o.OrganizationName, o.Address?.Name }.Concat(tags.Select(t => t.Name)));
            return (f.keyword ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries).All(w => text.Contains(w, StringComparison.OrdinalIgnoreCase))
                && (f.CustomCategoryIds?.Any() != true || f.CustomCategoryIds.Any(id => tags.Any(t => t.TagId == id) || categories.Contains(id)))
                && (f.PartnerOrganizationIds?.Any() != true || f.PartnerOrganizationIds.Contains(o.OrganizationId))
                && (f.daterange != OpportunityDateRange.Upcoming || !Ended(o))
                && (f.daterange != OpportunityDateRange.Past || Ended(o))
                && InDates(o, f.StartDate, f.EndDate)
                && f.MeetingType switch
                {
                    OpportunityMeetingType.Physical => o.Address != null,
                    OpportunityMeetingType.Virtual => o.Virtual,
                    OpportunityMeetingType.Hybrid => o.Virtual && o.Address != null,
                    _ => true
                }
                && (f.OpportunityType == OpportunitySearchType.All || f.OpportunityType == Kind(o.Type))
                && (f.latitude == null || f.longitude == null || f.distance == null
                    || (o.Address?.Latitude is double lat && o.Address.Longitude is double lon ? Miles(f.latitude.Value, f.longitude.Value, lat, lon) <= f.distance : o.Virtual));
        }

        /// <summary>Whether the opportunity's days meet the days from..to (either may be open).</summary>
        static bool InDates(Opportunity o, DateTime? from, DateTime? to) =>
            (from == null || o.EndDate == null || o.EndDate.Value.Date >= from.Value.Date)
            && (to == null || o.StartDate == null || o.StartDate.Value.Date <= to.Value.Date);

        static OpportunitySearchType Kind(ProjectType type) => type switch
        {
            ProjectType.LongTerm => OpportunitySearchType.LongTermPosition,
            ProjectType.Ongoing or ProjectType.RepeatingSchedule => OpportunitySearchType.OngoingOpportunity,
            _ => OpportunitySearchType.OneTimeOpportunity
        };

        static double Miles(double lat1, double lon1, double lat2, double lon2)
        {
            double Rad(double degrees) => degrees * Math.PI / 180;
            var a = Math.Pow(Math.Sin(Rad(lat2 - lat1) / 2), 2) + Math.Cos(Rad(lat1)) * Math.Cos(Rad(lat2)) * Math.Pow(Math.Sin(Rad(lon2 - lon1) / 2), 2);
            return 2 * 3958.8 * Math.Asin(Math.Sqrt(a));
        }

        static object AccountOpportunities(Call c)
        {
            OpportunityDateRange? range = Enum.TryParse<OpportunityDateRange>(c.Query("DateRange"), true, out var r) ? r : null;
            DateTime? Date(string name) => DateTime.TryParse(c.Query(name), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var d) ? d : null;
            var people = c.Query("IncludeFamily") is { } family && !bool.Parse(family) ? new List<Member> { c.Me } : c.S.Family(c.Me);
            return people.Select(u => new AccountOpportunityDTO
            {
                UserId = u.UserId, FirstName = u.FirstName, LastName = u.LastName, PhotoUrl = u.PhotoUrl,
                Opportunities = c.S.Registrations.Where(x => x.UserId == u.UserId && x.Active).Select(x => c.S.Opp(x.OpportunityId)).Distinct()
                    .Where(o => o != null && InDates(o, Date("StartDate"), Date("EndDate"))
                        && (range != OpportunityDateRange.Upcoming || !Ended(o)) && (range != OpportunityDateRange.Past || Ended(o)))
                    .OrderBy(Ended).ThenBy(o => Ended(o) ? -Start(o).UtcTicks : Start(o).UtcTicks)
                    .Select(o => Result(c.S, o, c.Me, u.UserId)).ToList()
            }).ToList();
        }

        /// <summary>One entry per requested member of the family (all of it when none is named), status null when not registered.</summary>
        static object Registrations(Call c)
        {
            var o = c.S.Opp(c.Id("id"));
            if (o == null)
                return null;
            var family = c.S.Family(c.Me);
            var ids = c.Http.Request.Query["userIds"].Select(x => int.Parse(x)).ToList();
            return (ids.Count == 0 ? family : family.Where(m => ids.Contains(m.UserId))).Select(u =>
            {
                var d = new OpportunityRegistrationDTO { UserId = u.UserId, FirstName = u.FirstName, LastName = u.LastName, PhotoUrl = u.PhotoUrl };
                if (c.S.Reg(o.OpportunityId, u.UserId) is { } reg)
                {
                    (d.RegistrationStatus, d.CheckedIn, d.RegisteredForAllTimeSlots, d.RegisterdForUpcomingTimeSlots) = (Status(o, reg), reg.CheckedIn, reg.AllTimeSlots, Schedules(o, reg));
                    if (reg.Slots.Count == 0 && reg.Status == RegistrationStatus.Approved)
                        (d.CheckInStart, d.CheckInEnd) = Window(o, null);
                }
                return d;
            }).ToList();
        }

        static OpportunityRegisterResultDTO Refused(string error) => new OpportunityRegisterResultDTO { ErrorMessage = error };

        static object Register(Call c)
        {
            var o = c.S.Opp(c.Id("id"));
            if (o == null)
                return null;
            var u = c.S.Family(c.Me).FirstOrDefault(m => m.UserId == (c.OptionalId("userId") ?? c.Me.UserId));
            if (u == null)
                return Refused("You can register only yourself and your family members.");
            if (!string.IsNullOrEmpty(o.ExternalRegistrationUrl))
                return Refused("Registration for this opportunity is at " + o.ExternalRegistrationUrl);
            if (ClosedReason(c.S, o) is { } closed)
                return Refused(closed);
            var old = c.S.Reg(o.OpportunityId, u.UserId);
            if (old?.Status == RegistrationStatus.Declined)
                return Refused($"{u.FirstName}'s registration was declined.");
            if (old?.Active == true)
                return Refused($"{u.FirstName} is already registered.");
            var d = c.Read<OpportunityRegisterDTO>();
            var codes = PickSlots(o, d, null, out var error);
            error ??= State.Unanswered(o.MasterApplication, d.MasterApplicationAnswers?.Answers) ?? State.Unanswered(o.OpportunityApplication, d.OpportunityApplicationAnswers?.Answers);
            if (error != null)
                return Refused(error);
            c.S.Registrations.Add(new Registration
            {
                Id = c.S.NextId(), OpportunityId = o.OpportunityId, UserId = u.UserId, Status = o.RequiresApproval ? RegistrationStatus.Pending : RegistrationStatus.Approved,
                AllTimeSlots = d.AllTimeSlots && codes.Count > 0, Slots = codes.Select(code => new RegistrationSlot { Id = c.S.NextId(), SlotCode = code }).ToList(),
                MasterAnswers = d.MasterApplicationAnswers, OpportunityAnswers = d.OpportunityApplicationAnswers
            });
            return new OpportunityRegisterResultDTO { IsSuccess = true };
        }

        static object UpdateTimeSlots(Call c)
        {
            var o = c.S.Opp(c.Id("id"));
            if (o == null)
                return null;
            var reg = c.S.Family(c.Me).Where(m => m.UserId == c.Id("userId")).Select(m => c.S.Reg(o.OpportunityId, m.UserId)).FirstOrDefault();
            if (reg?.Active != true || Ended(o))
                return Refused("There is no current registration to change.");
            Count(c.S, o);
            var d = c.Read<OpportunityUpdateTimeSlotsDTO>();
            var codes = PickSlots(o, d, reg, out var error);
            if (error != null)
                return Refused(error);
            foreach (var x in reg.Slots.Where(x => Slot(o, x.SlotCode) is { } t && Upcoming(o, t)))
                x.Cancelled = !codes.Contains(x.SlotCode);
            reg.Slots.AddRange(codes.Where(code => !reg.Slots.Any(x => x.SlotCode == code)).Select(code => new RegistrationSlot { Id = c.S.NextId(), SlotCode = code }));
            reg.AllTimeSlots = d.AllTimeSlots;
            return new OpportunityRegisterResultDTO { IsSuccess = true };
        }

        /// <summary>The slot codes asked for ("all" = every upcoming slot with room), or an error; none when the opportunity has no slots.</summary>
        static List<string> PickSlots(Opportunity o, OpportunityUpdateTimeSlotsDTO d, Registration mine, out string error)
        {
            error = null;
            if (!Slots(o).Any())
                return new List<string>();
            bool Held(string code) => mine?.Slots.Any(x => x.SlotCode == code && !x.Cancelled) == true;
            var open = Slots(o).Where(t => Upcoming(o, t) && (!t.Full || Held(t.SlotCode))).ToList();
            var codes = d.AllTimeSlots ? open.Select(t => t.SlotCode).ToList() : (d.SelectedTimeSlots ?? new List<string>()).Distinct().ToList();
            var refused = codes.FirstOrDefault(code => !open.Any(t => t.SlotCode == code));
            error = codes.Count == 0 ? "Please choose at least one time slot."
                : refused == null ? null
                : Slot(o, refused) is { Full: true } full ? $"The time slot on {full.StartTime.ToString("ddd MMM d, h:mm tt", CultureInfo.InvariantCulture)} is full."
                : $"The time slot {refused} is not available.";
            return codes;
        }

        /// <summary>Checks in (or out) each listed person of the family, or anyone when the caller leads; all or none.</summary>
        static object CheckIn(Call c)
        {
            var o = c.S.Opp(c.Id("id"));
            if (o == null)
                return null;
            var family = c.S.Family(c.Me).Select(m => m.UserId).ToList();
            var changes = new List<Action>();
            foreach (var u in c.Read<OpportunityCheckInDTO>().Users ?? new List<OpportunityCheckInUserDTO>())
            {
                var name = c.S.Member(u.UserId)?.FirstName ?? "User " + u.UserId;
                var reg = c.S.Reg(o.OpportunityId, u.UserId);
                var slot = reg?.Slots.FirstOrDefault(x => x.Id == u.RegistrationScheduleId && !x.Cancelled);
                var window = Window(o, slot == null ? null : Slot(o, slot.SlotCode));
                var error = !family.Contains(u.UserId) && !o.LeaderIds.Contains(c.Me.UserId) ? $"You cannot check in {name}."
                    : reg?.Status != RegistrationStatus.Approved ? $"{name} has no approved registration for this opportunity."
                    : (u.RegistrationScheduleId != null || reg.Slots.Count > 0) && slot == null ? $"{name} is not registered for that time slot."
                    : !(window.Start <= Now && Now <= window.End) ? $"Check-in for {name} is not open now." : null;
                if (error != null)
                    return new OpportunityCheckInResultDTO { ErrorMessage = error };
                changes.Add(() =>
                {
                    if (slot != null)
                        slot.CheckedIn = u.CheckedIn;
                    else
                        reg.CheckedIn = u.CheckedIn;
                });
            }
            if (changes.Count == 0)
                return new OpportunityCheckInResultDTO { ErrorMessage = "Nobody was selected." };
            changes.ForEach(change => change());
            return new OpportunityCheckInResultDTO { IsSuccess = true };
        }
    }
}
