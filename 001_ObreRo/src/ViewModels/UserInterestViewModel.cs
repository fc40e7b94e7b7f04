/*
 * Turns one category into a multiple-choice question of its tags for the user's interests. Tags
 * the user already has start checked. The constructor builds every item, then calls UpdateUI once.
 * ShowTagsCommand hands the question to the parent interests view model for editing.
 */
using RedCorners.Forms;
using RalviRix.Mobile.Models.Categories;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace ObreRo.ViewModels
{
    public class UserInterestViewModel : BindableModel
    {
        public string Title { get; set; }

        public UserInterestsViewModel Parent { get; private set; }

        public QuestionSelectiveViewModel Question { get; private set; }
        public CategoryDTO Category { get; private set; }

        bool _isEnabled = true;
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { SetProperty(ref _isEnabled, value); }
        }

        public UserInterestViewModel(UserInterestsViewModel parent,
            CategoryDTO category,
            HashSet<int> existingTagIds)
        {
            this.Parent = parent;
            Category = category;

            this.Title = category.Name;

            this.Question = new QuestionSelectiveViewModel(this.Title);

            // Add question items
            foreach (var tag in Category.Tags)
            {
                var isChecked = false;
                // A tag starts checked if its TagId is in existingTagIds. For example, ids {3, 8}
                // with tags 3, 5 and 8 leave 3 and 8 checked and 5 unchecked.
                if (existingTagIds.Contains(tag.TagId))
                {
                    isChecked = true;
                }

                this.Question.Items.Add(new QuestionSelectiveItemViewModel(tag, Question)
                {
                    Title = tag.Name,
                    IsChecked = isChecked
                });
            }

            // Called once, after every tag has been added, rather than after each item.
            Question.UpdateUI();
            Status = RedCorners.Models.TaskStatuses.Success;
        }

        /// <summary>
        /// The command takes a nullable bool. It only opens the tag editor when the parameter is
        /// true and IsEnabled is true; a null or false parameter does nothing.
        /// </summary>
        public Command ShowTagsCommand => new Command<bool?>(isEdit =>
        {
            if (this.IsEnabled)
            {
                if (isEdit == true)
                {
                    Parent.ShowTags(Question);
                }
            }
        });
    }
}
