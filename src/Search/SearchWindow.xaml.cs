/*
 * Search dialog over the main window's sentences and their parallel contrast sentences. A
 * dependency query and a contrast query are each compiled into a SentenceMatcher and combined
 * according to the two combo boxes. Results are kept in _searchResults as sorted sentence indices
 * and can optionally narrow the previous results. UpdateSearchList mirrors that list into the list
 * box and the window title, and double-clicking a row sends the main window to that sentence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DependencyViewer.Search {
	/// <summary>
	///   Interaction logic for SearchWindow.xaml
	/// </summary>
	public partial class SearchWindow : Window {
		private readonly MainWindow _mainWindow;
		/// <summary>
		/// Indices into _mainWindow.Sentences, in the same order as the rows of _searchList.
		/// </summary>
		private readonly List<int> _searchResults = new List<int>();

		/// <summary>
		///   Construct of SearchWindow form
		/// </summary>
		public SearchWindow(MainWindow mainWindow) {
			InitializeComponent();
			_mainWindow = mainWindow;
			ButtonClearClick(null, null);
			UpdateSearchList();
		}

		/// <summary>
		/// Resets to the no-query state, where dependency combo index 1 means no dependency query
		/// and contrast combo index 2 means no contrast query. Every sentence index then counts as
		/// a result.
		/// </summary>
		private void ButtonClearClick(object sender, RoutedEventArgs e) {
			_dependencyComboBox.SelectedIndex = 1;
			_contrastComboBox.SelectedIndex = 2;
			_searchInLastResultCheckBox.IsChecked = false;
			_searchResults.Clear();
			for (var i = 0; i < _mainWindow.Sentences.Count; i++)
				_searchResults.Add(i);
			UpdateSearchList();
		}

		private void ButtonSearchClick(object sender, RoutedEventArgs e) {
			var searchRange = new List<int>();
			// A null IsChecked also searches within the last results. The range is copied before
			// _searchResults is cleared below, because it may be that same list.
			searchRange.AddRange(_searchInLastResultCheckBox.IsChecked == false
															? _mainWindow.Sentences.Select((t, i) => i)
															: _searchResults);

			var dependencyMacher = _dependencyComboBox.SelectedIndex == 1
															 ? null
															 : new SentenceMatcher(_dependencyTextBox.Text);
			var contrastMatcher = _contrastComboBox.SelectedIndex == 2
															? null
															: new SentenceMatcher(_contrastTextBox.Text);
			_searchResults.Clear();
			foreach(var sentenceIndex in searchRange) {
				var sentence = _mainWindow.Sentences[sentenceIndex];
				// Sentences beyond the end of the contrast list get null as their contrast
				// sentence.
				var contrastSentence = sentenceIndex < _mainWindow.ContrastSentences.Count
																 ? _mainWindow.ContrastSentences[sentenceIndex]
																 : null;
				var isMatch = false;
				// Dependency combo index 0 uses the dependency query. Contrast index 0 then
				// requires both queries (AND), 1 requires either (OR) and 2 uses the dependency
				// query alone. The contrast matcher receives the two sentences swapped, so its
				// primary sentence is the contrast one.
				if(_dependencyComboBox.SelectedIndex == 0)
					switch(_contrastComboBox.SelectedIndex) {
					case 0:
						if(dependencyMacher != null && dependencyMacher.IsMatch(sentence, contrastSentence) &&
						   contrastMatcher != null && contrastMatcher.IsMatch(contrastSentence, sentence))
							isMatch = true;
						break;
					case 1:
						if(contrastMatcher != null && dependencyMacher != null && (dependencyMacher.IsMatch(sentence, contrastSentence) ||
						   contrastMatcher.IsMatch(contrastSentence, sentence)))
							isMatch = true;
						break;
					case 2:
						if(dependencyMacher != null && dependencyMacher.IsMatch(sentence, contrastSentence))
							isMatch = true;
						break;
					}
				else if(_contrastComboBox.SelectedIndex != 2) {
					if(contrastMatcher != null && contrastMatcher.IsMatch(contrastSentence, sentence))
						isMatch = true;
				} else
					isMatch = true;
				if(isMatch)
					_searchResults.Add(sentenceIndex);
			}
			_searchResults.Sort();
			UpdateSearchList();
		}

		private void UpdateSearchList() {
			_searchList.Items.Clear();
			for(var i = 0; i < _searchResults.Count; i++)
				_searchList.Items.Add(_searchResults[i] + "  " + _mainWindow.Sentences[_searchResults[i]]);
			_inforText.Text = _searchResults.Count + " sentence(s) are matched";
			// For example, dependency "a" AND contrast "b" gives the title "a" AND "b" in contrast
			// - Search, and with no query the title is just Search.
			var title = "";
			if(_dependencyComboBox.SelectedIndex != 1)
				title += "\"" + _dependencyTextBox.Text + "\"";
			if(_dependencyComboBox.SelectedIndex != 1 && _contrastComboBox.SelectedIndex != 2)
				title += _contrastComboBox.SelectedIndex == 0 ? " AND " : " OR ";
			if(_contrastComboBox.SelectedIndex != 2)
				title += "\"" + _contrastTextBox.Text + "\" in contrast";
			title += title == "" ? "" : " - ";
			title += "Search";
			Title = title;
		}

		private void SearchListDoubleClicked(object sender, MouseButtonEventArgs e) {
			if(_searchList.SelectedIndex < 0 || _searchList.SelectedIndex >= _searchResults.Count)
				return;
			var sentenceIndex = _searchResults[_searchList.SelectedIndex];
			_mainWindow.GotoIndex(sentenceIndex);
		}

		/// <summary>
		/// Reruns the search over all sentences with the current queries; the (object, object)
		/// signature lets it be attached as an event handler.
		/// </summary>
		public void UpdateAll(object sender, object args) {
			_searchInLastResultCheckBox.IsChecked = false;
			ButtonSearchClick(null, null);
		}

		private void DependencyComboBoxChanged(object sender, SelectionChangedEventArgs e) {
			// The text box field may not be assigned yet when this handler first runs, hence the
			// null check.
			if(_dependencyTextBox != null)
				_dependencyTextBox.IsEnabled = _dependencyComboBox.SelectedIndex != 1;
		}

		private void ContrastComboBoxChanged(object sender, SelectionChangedEventArgs e) {
			if(_contrastTextBox != null)
				_contrastTextBox.IsEnabled = _contrastComboBox.SelectedIndex != 2;
		}
	}
}
