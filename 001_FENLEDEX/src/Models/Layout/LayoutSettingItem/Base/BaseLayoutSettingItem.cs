/*
 * Bindable base for layout tiles: each property setter goes through SetProperty, and three lazily
 * created commands forward touch down, touch up outside and touch up inside to virtual handlers.
 * The base handlers highlight on touch down when touch is enabled, clear the highlight on touch up
 * outside, and do nothing on touch up inside, leaving selection to subclasses.
 */
using Xamarin.Forms;
using FENLEDEX.Common.Binding;
namespace FENLEDEX.Models.Layout.LayoutSettingItem.Base
{
	public class BaseLayoutSettingItem : BindableBase
	{
		/// <summary>
		/// Defaults to true, so a new item reacts to touches until something disables it.
		/// </summary>
		private bool _touchEnabled = true;

		#region Properties
		private string _itemKey;
		public string ItemKey 
		{ 
			get { return _itemKey; }
			set
			{
				SetProperty (ref _itemKey, value);
			}
		}

		private string _caption;
		public string Caption 
		{ 
			get { return _caption; }
			set
			{
				SetProperty (ref _caption, value);
			}
		}

		private string _imageName;
		public string ImageName 
		{ 
			get { return _imageName; }
			set
			{
				SetProperty (ref _imageName, value);
			}
		}

		private string _highlightImageName;
		public string HighlightImageName 
		{ 
			get { return _highlightImageName; }
			set
			{
				SetProperty (ref _highlightImageName, value);
			}
		}

		private bool _highlighted;
		public bool Highlighted
		{ 
			get { return _highlighted; }
			set
			{
				SetProperty (ref _highlighted, value);
			}
		}

		public bool TouchEnabled
		{ 
			get { return _touchEnabled; }
			set
			{
				SetProperty (ref _touchEnabled, value);
			}
		}


		private bool _isSelected;
		public bool IsSelected
		{ 
			get { return _isSelected; }
			set
			{
				SetProperty (ref _isSelected, value);
			}
		}

		private string _automationId;
		public string AutomationId 
		{ 
			get { return _automationId; }
			set
			{
				SetProperty (ref _automationId, value);
			}
		}

		#endregion

		#region Commands
		private DelegateCommand _touchDown;
		public DelegateCommand TouchDown
		{
			get
			{ 
				// Created on first access and cached, so every binding sees the same command
				// instance.
				if (_touchDown == null) 
					_touchDown = new DelegateCommand (TouchDownCommand); 
				return _touchDown; 
			}
		}

		private DelegateCommand _touchUpOutside;
		public DelegateCommand TouchUpOutside
		{
			get
			{ 
				if (_touchUpOutside == null) 
					_touchUpOutside = new DelegateCommand (TouchUpOutSideCommand); 
				return _touchUpOutside; 
			}
		}

		private DelegateCommand _touchUpInside;
		public DelegateCommand TouchUpInside
		{
			get
			{ 
				if (_touchUpInside == null) 
					_touchUpInside = new DelegateCommand (TouchUpInsideCommand); 
				return _touchUpInside; 
			}
		}
		#endregion

		protected virtual void TouchDownCommand()
		{
			// A disabled tile never highlights on touch down, while touch up outside still clears
			// the highlight.
			if(TouchEnabled == true)
			{
				Highlighted = true;
			}
		}

		protected virtual void TouchUpOutSideCommand()
		{
			Highlighted = false;
		}

		/// <summary>
		/// Empty hook; the overriding subclasses clear Highlighted themselves before invoking their
		/// callbacks.
		/// </summary>
		protected virtual void TouchUpInsideCommand()
		{
		}
	}
}
