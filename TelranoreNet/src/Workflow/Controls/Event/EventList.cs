/*
 * Keeps a case's event items in Events and shows them in a StackPanel. A menu click does not add
 * an item directly. It builds a batch of CaseEvents and passes it to
 * TemplateControl.AddEventsAsync. AddEvent inserts an item into Events and the panel, and it hooks
 * the item's time stamp so the list re-sorts on every change. CreateView must be called before
 * AddEvent, because the panel is created there. Uninitialize removes the menu subscription added
 * in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telranor.eNet.Workflow.Database.Entities;
using Telranor.eNet.Workflow.Service;

namespace Telranor.eNet.Workflow.Controls.Event
{
	public class EventList
	{
		private readonly TemplateControl _templateControl;
		private readonly EventMenu _eventMenu;

		private StackPanel _eventStackPanel;

		public List<EventListItem> Events { get; }
		public Button AddEventButton { get; set; }

		public EventList(TemplateControl templateControl, EventMenu eventMenu)
		{
			_templateControl = templateControl;
			_eventMenu = eventMenu;

			Events = new List<EventListItem>();
			_eventMenu.ClickedMenuItem += ClickedMenuItem;
		}

		public async void ClickedMenuItem(EventMenuItem menuItem)
		{
			// The add button is brought into view before the await, so the scroll happens at once
			// on the click.
			AddEventButton?.BringIntoView();
			await _templateControl.AddEventsAsync(CreateCaseEventsFromMenuItem(menuItem));
		}

		public FrameworkElement CreateView()
		{
			_eventStackPanel = new StackPanel();
			return _eventStackPanel;
		}

		public EventListItem GetEventListItemFromEventName(string eventName, string objectId)
		{
			// With no objectId, the first item whose menu name matches case-insensitively is used;
			// otherwise the object id must match exactly. With several items of the same name,
			// only the first is found.
			return string.IsNullOrEmpty(objectId)
				? Events.FirstOrDefault(e => string.Compare(e.EventMenuItem.Name, eventName, StringComparison.OrdinalIgnoreCase) == 0)
				: Events.FirstOrDefault(e => e.ObjectId == objectId);
		}

		public List<CaseEvent> CreateCaseEventsFromMenuItem(string eventName)
		{
			return CreateCaseEventsFromMenuItem(_eventMenu.EventNameToMenuItem(eventName));
		}

		private List<CaseEvent> CreateCaseEventsFromMenuItem(EventMenuItem menuItem)
		{
			if (menuItem == null)
				return null;

			var existingEventListItem = GetEventListItem(menuItem);
			// Example: a menu item with AllowMultiple false that is already listed gives "set"
			// events stamped with the current UTC time. If it is not listed yet, or AllowMultiple
			// is true, "add" events are built for a new item with a fresh GUID. That new item is
			// not put into Events or the panel here.
			return existingEventListItem == null || menuItem.AllowMultiple
				? CreateEventListItem(menuItem, Guid.NewGuid().ToString()).ToAddCaseEvents()
				: existingEventListItem.ToSetCaseEvents(DateTime.UtcNow);
		}

		private EventListItem CreateEventListItem(EventMenuItem menuItem, string objectId, bool isOpened = false, bool isGroupCollapsed = false, Group parentGroup = null)
		{
			var newEventListItem = new EventListItem(menuItem, _templateControl, objectId, isOpened, isGroupCollapsed, parentGroup);
			// Every item built here gets the delete handler, including the temporary ones made
			// only to produce add events.
			newEventListItem.Deleted += OnDeletedEventViaButton;
			return newEventListItem;
		}

		private EventListItem GetEventListItem(EventMenuItem menuItem, string objectId = null)
		{
			return string.IsNullOrEmpty(objectId)
				? Events.FirstOrDefault(e => e.EventMenuItem == menuItem)
				: Events.FirstOrDefault(e => e.ObjectId == objectId);
		}

		public EventListItem AddEvent(EventMenuItem menuItem, int creatorDeviceId, string objectId, bool isOpened, bool isGroupCollapsed, Group parentGroup)
		{
			// Returns null only for a non-null menu item that disallows multiples and is already
			// in the list.
			if (menuItem?.AllowMultiple == false && Events.Any(e => e.EventMenuItem == menuItem))
				return null;

			var newEventListItem = CreateEventListItem(menuItem, objectId, isOpened, isGroupCollapsed, parentGroup);
			Events.Add(newEventListItem);

			var newEventListItemView = newEventListItem.CreateView(creatorDeviceId);
			// Changed fires on every TimeStamp.SetValue, so each time update re-sorts the whole
			// list.
			newEventListItem.TimeStamp.Changed += SortEventsByDate;
			_eventStackPanel.Children.Add(newEventListItemView);

			_eventMenu.OnAddedEvent(newEventListItem);
			return newEventListItem;
		}

		private void SortEventsByDate()
		{
			// A missing time counts as the current UTC time, so an unstamped item sorts after
			// items with earlier times. The panel is then rebuilt in the new order.
			Events.Sort((e1, e2) => (e1.TimeStamp.GetValue() ?? DateTime.UtcNow).CompareTo(e2.TimeStamp.GetValue() ?? DateTime.UtcNow));
			_eventStackPanel.Children.Clear();
			foreach (EventListItem item in Events)
				_eventStackPanel.Children.Add(item.View);
		}

		private async void OnDeletedEventViaButton(EventListItem eventListItem)
		{
			// The remove events are built before DeleteEvent takes the item out of the list, and
			// they are sent after it.
			var removeCaseEvents = eventListItem.ToRemoveCaseEvents(DateTime.UtcNow);

			DeleteEvent(eventListItem);
			await _templateControl.AddEventsAsync(removeCaseEvents);
		}

		public void DeleteEvent(string eventName, string objectId)
		{
			var eventToDelete = GetEventListItemFromEventName(eventName, objectId);
			if (eventToDelete != null)
			{
				// Unlike the button path, this overload removes the item locally and sends no
				// remove events.
				eventToDelete.IsOpened = true;
				eventToDelete.ItemIsBeingViewed();
				DeleteEvent(eventToDelete);
			}
		}

		private void DeleteEvent(EventListItem eventListItem)
		{
			// The menu is told first so the item's IsAdded is cleared. Then the item's controls
			// leave the cache, the list and the panel.
			_eventMenu.OnDeletedEvent(eventListItem);
			_templateControl.RemoveControlsFromCache(eventListItem.Controls);
			Events.Remove(eventListItem);
			_eventStackPanel.Children.Remove(eventListItem.View);
		}

		public void Uninitialize()
		{
			_eventMenu.ClickedMenuItem -= ClickedMenuItem;
		}
	}
}
