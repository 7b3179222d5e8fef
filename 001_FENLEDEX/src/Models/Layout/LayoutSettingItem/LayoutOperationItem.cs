/*
 * Tile for a layout operation, carrying image streams, several image names and a NextListKeys
 * list, plus three callbacks for the start, cancellation and completion of a touch. At touch down,
 * IsOperationSkip records whether the tile was disabled. Touch up inside checks that flag rather
 * than TouchEnabled to decide whether to run SelectedAction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FENLEDEX.Models.Layout.LayoutSettingItem.Base;

namespace FENLEDEX.Models.Layout.LayoutSettingItem
{
	public class LayoutOperationItem : BaseLayoutSettingItem
	{
		#region Properties
		private Stream _imageStream;
		public Stream ImageStream 
		{ 
			get { return _imageStream; }
			set
			{
				SetProperty (ref _imageStream, value);
			}
		}
		private Stream _highlightImageStream;
		public Stream HighlightImageStream
		{ 
			get { return _highlightImageStream; }
			set
			{
				SetProperty (ref _highlightImageStream, value);
			}
		}

		private string _selectedImageName;
		public string SelectedImageName 
		{ 
			get { return _selectedImageName; }
			set
			{
				SetProperty (ref _selectedImageName, value);
			}
		}

		public string PreviewImageName {get; set; }
		private List<string> _nextListKeys;
		public List<string> NextListKeys
		{ 
			get { return _nextListKeys; }
			set
			{
				SetProperty (ref _nextListKeys, value);
			}
		}

		public string PrintImageName {get; set; }
		public bool IsTextButton { get; set; }
		public bool IsOperationSkip { get; set; }

		
		private Action<LayoutOperationItem> _selectedAction;
		public Action<LayoutOperationItem> SelectedAction
		{
			get {return _selectedAction; }
			set
			{
				SetProperty(ref _selectedAction, value);
			}
		}

		private Action<LayoutOperationItem> _selectStartAction;
		public Action<LayoutOperationItem> SelectStartAction
		{
			get {return _selectStartAction; }
			set
			{
				SetProperty(ref _selectStartAction, value);
			}
		}
		
		private Action<LayoutOperationItem> _deselectAction;
		public Action<LayoutOperationItem> DeselectAction
		{
			get {return _deselectAction; }
			set
			{
				SetProperty(ref _deselectAction, value);
			}
		}
		#endregion

		protected override void TouchDownCommand()
		{
			base.TouchDownCommand();
			if(TouchEnabled == true)
			{
				// An enabled press clears any skip flag left from before and notifies
				// SelectStartAction.
				IsOperationSkip = false;
				SelectStartAction?.Invoke(this);
			}
			else
			{
				// A press on a disabled tile marks the gesture as skipped, so enabling the tile
				// before release still does not select it.
				IsOperationSkip = true;
			}
		}

		protected override void TouchUpOutSideCommand()
		{
			base.TouchUpOutSideCommand();
			// Reset so the next gesture starts clean; DeselectAction runs even for a press that
			// started on a disabled tile.
			IsOperationSkip = false;
			DeselectAction?.Invoke(this);
		}

		protected override void TouchUpInsideCommand()
		{
			Highlighted = false;
			if(IsOperationSkip == false)
			{
				SelectedAction?.Invoke(this);
			}
		}
	}
}
