/*
 * Builds the "Add New Event" button and a popup with one button per EventMenuItem plus Cancel.
 * Choosing an item closes the popup and raises ClickedMenuItem, which EventList subscribes to. The
 * popup content is built once, cached in _menuView, and moved into each new popup window. Each
 * menu button's visibility is left to its EventMenuItem and is refreshed when an event of that
 * item is added or deleted, or when its ShowOnEvent fires. ShowOnEvent listens for TemplateControl
 * custom events with a matching name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telranor.eNet.Windows;
using Telranor.eNet.Workflow.Database.Entities;
using Telranor.eNet.Workflow.Service;
using Newtonsoft.Json.Linq;

namespace Telranor.eNet.Workflow.Controls.Event
{
	public class EventMenu
	{
		public Action<EventMenuItem> ClickedMenuItem;

		private readonly TemplateControl _templateControl;
		private readonly List<EventMenuItem> _eventMenuItems;

		/// <summary>
		/// Set on PreviewMouseUp, which comes before Click, so the popup opens at the point of the
		/// latest click.
		/// </summary>
		private Point _clickPosition;
		private PopupBaseWindow _addEventMenu;
		private FrameworkElement _menuView;

		public EventMenu(TemplateControl templateControl, List<EventMenuItem> eventMenuItems)
		{
			_templateControl = templateControl;
			_eventMenuItems = eventMenuItems;
		}

		public Button CreateAddEventButton()
		{
			var addEventButton = Helper.CreateButton("Add New Event", "add_event_gray_64x64.png",  "CaseButtonStyle");
			addEventButton.Margin = new Thickness(2);
			addEventButton.Click += (sender, args) => ShowAddEventMenu();
			addEventButton.PreviewMouseUp += (sender, args) => {
				_clickPosition = _templateControl.CaseWindow.GetClickPosition(args);
			};
			return addEventButton;
		}

		public void ShowAddEventMenu()
		{
			// A second call while the popup is open closes it, so the button works as a toggle.
			if (_addEventMenu == null || _addEventMenu.IsClosed)
			{
				// The cached view is taken off the old window first, because a WPF element can
				// have only one parent.
				if (_addEventMenu != null)
					_addEventMenu.Content = null;
				_addEventMenu = new PopupBaseWindow
				{
					Owner = _templateControl.CaseWindow,
					OpenUpwards = true,
					Position = _clickPosition,
					Content = _menuView ?? CreateView(),
					Background = Brushes.Transparent,
				};
				// Opening upwards can push the window above the screen, so its top is clamped to 0
				// once the layout is known.
				_addEventMenu.Loaded += (sender, args) => {
					if (_addEventMenu.Top < 0)
						_addEventMenu.Top = 0;
				};
				_addEventMenu.Show();
			}
			else
				_addEventMenu.Close();
		}

		private FrameworkElement CreateView()
		{
			var buttonStack = new StackPanel { HorizontalAlignment = HorizontalAlignment.Stretch, MinWidth = 300 };
			foreach (var menuItem in _eventMenuItems)
			{
				var menuButton = Helper.CreateButton(menuItem.Text, null, "CaseButtonStyle");
				// The button is stored on the menu item so the item can change its visibility
				// later.
				menuItem.MenuButton = menuButton;
				menuButton.Click += (sender, args) => {
					_addEventMenu.Close();
					ClickedMenuItem?.Invoke(menuItem);
				};
				buttonStack.Children.Add(menuButton);
				menuItem.VisibilityInfo?.ApplyTo(menuButton);

				UpdateMenuButtonVisibility(menuItem);
				// This runs only the first time, because later popups reuse _menuView, so the
				// handler is not added twice.
				if (menuItem.ShowOnEvent != null)
					menuItem.ShowOnEvent.EventOccured += () => UpdateMenuButtonVisibility(menuItem);
			}

			var closeButton = Helper.CreateButton("Cancel", "cross_gray_64x64.png",  "CaseButtonStyle");
			closeButton.Click += (sender, e) => { _addEventMenu.Close(); };

			buttonStack.Children.Add(closeButton);

			_menuView = new Border
			{
				BorderThickness = new Thickness(5),
				BorderBrush = Helper.Get<Brush>("BackgroundBrush"),
				CornerRadius = new CornerRadius(5),
				Child = buttonStack
			};
			return _menuView;
		}

		public void OnAddedEvent(EventListItem eventListItem)
		{
			eventListItem.EventMenuItem.IsAdded = true;
			UpdateMenuButtonVisibility(eventListItem.EventMenuItem);
		}

		public void OnDeletedEvent(EventListItem eventListItem)
		{
			eventListItem.EventMenuItem.IsAdded = false;
			UpdateMenuButtonVisibility(eventListItem.EventMenuItem);
		}

		private void UpdateMenuButtonVisibility(EventMenuItem menuItem)
		{
			menuItem.UpdateMenuButtonVisibility(false);
		}

		public EventMenuItem EventNameToMenuItem(string eventName)
		{
			// Returns the first case-insensitive name match, or null, which
			// CreateCaseEventsFromMenuItem passes on as null.
			return _eventMenuItems.FirstOrDefault(emi => string.Compare(emi.Name, eventName, StringComparison.OrdinalIgnoreCase) == 0);
		}
	}

	public class ShowOnEvent
	{
		private readonly TemplateControl _templateControl;
		public bool HasEventOccured { get; set; }
		public string EventName { get; set; }
		public Action EventOccured { get; set; }

		public static ShowOnEvent FromJson(JToken parentToken, TemplateControl templateControl)
		{
			// A missing "showOnEvent" key gives null, so the menu item then has no ShowOnEvent.
			var eventName = parentToken.ParseString("showOnEvent");
			if (eventName == null)
				return null;

			return new ShowOnEvent(templateControl) { EventName = eventName };
		}

		public ShowOnEvent(TemplateControl templateControl)
		{
			_templateControl = templateControl;
			// Subscribes as soon as it is built; Uninitialize must be called to detach it from
			// TemplateControl.
			_templateControl.OnAddedCustomEvent += _templateControl_OnAddedCustomEvent;
		}

		private void _templateControl_OnAddedCustomEvent(string eventName)
		{
			// Exact, case-sensitive comparison, unlike the menu's own name lookups.
			if (eventName != EventName)
				return;

			HasEventOccured = true;
			EventOccured?.Invoke();
		}

		public void Uninitialize()
		{
			_templateControl.OnAddedCustomEvent -= _templateControl_OnAddedCustomEvent;
		}
	}
}
