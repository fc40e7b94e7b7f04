/*
 * Form question kinds: numbered base types with Description labels, newer types, and many aliases
 * that share base values, so parsing an alias name yields its base value while turning such a
 * value back into a name may return any of its aliases.
 */
namespace RalviRix.Interfaces.Enums
{
	using System.ComponentModel;

	public enum QuestionType
	{
		/// <summary>
		/// Unknown is zero and so the default; no member has value 6.
		/// </summary>
		Unknown = 0,
		[Description("Single Line Text")]
		TextBox = 1,

		[Description("Paragraph Text")]
		TextArea = 2,

		[Description("Dropdown List")]
		DropDown = 3,

		[Description("Single Selection (Radio)")]
		RadioList = 4,

		[Description("Multi-Select (Checkbox)")]
		CheckboxList = 5,
		Email = 7,

		[Description("Section Break")]
		Section = 8,
		[Description("Upload File")]
		FileUpload = 9,
		Rating = 10,
		Slider = 11,

		[Description("Page Break")]
		Page = 12,

		[Description("Passport Information")]
		Passport = 13,
		[Description("Parent/Guardian Email")]
		ParentEmail = 14,
		/// <summary>
		/// 15 and up are new types; the names after them are the app's names for the types above.
		/// </summary>
		File = 15,
		Checkboxes = 16,
		Phone = 17,
		Number = 18,
		Date = 19,
		DateTime = 20,
		IndentifyCorrectValue = 21,
		/// <summary>
		/// Alias members carry no Description attribute; only the field declared with the label has
		/// one.
		/// </summary>
		Text = TextBox,
		TextSingleLine = TextBox,
		TextMultiLine = TextArea,
		Paragraph = TextArea,
		Select = DropDown,
		Dropdown = DropDown,
		SingleSelect = DropDown,
		MultipleChoice = RadioList,
		RadioButtons = RadioList,
		Multiselect = CheckboxList,
		MultiSelect = CheckboxList,
		CheckBoxes = CheckboxList,
		SectionBreak = Section,
		HtmlBreak = Section,
		FileUploadGeneral = FileUpload,
		Header = Page,
		PageHeader = Page,
		PageTitle = Page,
		Title = Page,
		PassportPhoto = Passport,
		/// <summary>
		/// Integer is the only alias of a type numbered 15 or above.
		/// </summary>
		Integer = Number
	}
}
