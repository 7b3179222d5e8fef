/*
 * Backs a photo-adjust page for one image slot of a layout page. Initialize receives the layout
 * page, the slot index and a callback. When the view reports its image area,
 * OnImageAreaSizeChanged fits the slot's trimming size into that area and scales the image
 * rectangle and translation by the same ratio. It also loads scale, rotation and the brightness,
 * contrast and saturation values for binding. Dragging any slider disables the other two and
 * suspends voice interaction until the drag completes. DoneCommand hands the three color values to
 * the callback and pops the page, while ResetCommand zeroes them.
 */
using System;
using System.Drawing;
using Xamarin.Forms;
using FENLEDEX.Common;
using FENLEDEX.Common.Binding;
using FENLEDEX.Common.NavigationService;
using FENLEDEX.Library.ColorAdjust;
using FENLEDEX.Library.Layout;
using FENLEDEX.ViewModels.ModelBase;
using FENLEDEX.Resources.Localize;
using FENLEDEX.Views.Pages;
using Rectangle = Xamarin.Forms.Rectangle;

namespace FENLEDEX.ViewModels.Pages
{
	public partial class LayoutPhotoAdjustViewModel : ApplicationVoiceInteractionViewModelBase
	{
		#region Properties

		#region Private Constants

		private const float DefaultScale = 1f;
		/// <summary>
		/// Margins are multiplied by the screen scale in OnImageAreaSizeChanged; at zero, the clip
		/// area equals the whole image area.
		/// </summary>
		private const float ClipAreaMarginPhone = 0f;
		private const float ClipAreaMarginTablet = 0f;

		#endregion

		#region Private Members

		private float _scale = DefaultScale;
		private PointF _translation;
		private float _rotation;
		private ColorAdjustSettings _colorAdjustSettings;
		private int _brightnessValue;
		private int _contrastValue;
		private int _saturationValue;
		private Rectangle _imageRect;
		private Rectangle _clipRect;
		private ImageForm _baseImageForm;

		private bool _isEnabledBrightnessSlider;
		private bool _isEnabledContrastSlider;
		private bool _isEnabledSaturationSlider;
		private DelegateCommand _brightnessSliderDragStartedCommand;
		private DelegateCommand _brightnessSliderDragCompletedCommand;
		private DelegateCommand _contrastSliderDragStartedCommand;
		private DelegateCommand _contrastSliderDragCompletedCommand;
		private DelegateCommand _saturationSliderDragStartedCommand;
		private DelegateCommand _saturationSliderDragCompletedCommand;
		private DelegateCommand _resetCommand;
		private DelegateCommand _doneCommand;

		private LayoutPage _page;
		private int _imageIndex;
		/// <summary>
		/// View units per trimming unit, computed in OnImageAreaSizeChanged and reused for the
		/// image rectangle and the translation; it stays 1 until the first size change.
		/// </summary>
		private double _baseImageRatio = 1;

		/// <summary>
		/// Receives the PhotoAdjustResultArgs built by ExecuteDoneCommand.
		/// </summary>
		private ReflectPhotoAdjustDelegate _reflectDelegate;

		/// <summary>
		/// Set while ExecuteDoneCommand awaits the pop, so repeated taps return at once instead of
		/// invoking the callback twice.
		/// </summary>
		private bool _isExecuteDone;

		#endregion

		#region Public Properties

		/// <summary>
		/// Holds the image form's Translate multiplied by _baseImageRatio, so it is in view units
		/// rather than trimming units.
		/// </summary>
		public PointF Translation
		{
			get { return _translation; }
			set { SetProperty(ref _translation, value); }
		}

		public float Scale
		{
			get { return _scale; }
			set { SetProperty(ref _scale, value); }
		}

		public float Rotation
		{
			get { return _rotation; }
			set { SetProperty(ref _rotation, value); }
		}

		public ImageForm BaseImageForm
		{
			get { return _baseImageForm; }
			set { SetProperty(ref _baseImageForm, value); }
		}

		public ColorAdjustSettings ColorAdjustSettings
		{
			get { return _colorAdjustSettings; }
			set { SetProperty(ref _colorAdjustSettings, value); }
		}

		public int BrightnessValue
		{
			get { return _brightnessValue; }
			set { SetProperty(ref _brightnessValue, value); }
		}

		public int ContrastValue
		{
			get { return _contrastValue; }
			set { SetProperty(ref _contrastValue, value); }
		}

		public int SaturationValue
		{
			get { return _saturationValue; }
			set { SetProperty(ref _saturationValue, value); }
		}

		public Rectangle ImageRect
		{
			get { return _imageRect; }
			set { SetProperty(ref _imageRect, value); }
		}

		public Rectangle ClipRect
		{
			get { return _clipRect; }
			set { SetProperty(ref _clipRect, value); }
		}

		public bool IsEnabledBrightnessSlider
		{
			get { return _isEnabledBrightnessSlider; }
			set { SetProperty(ref _isEnabledBrightnessSlider, value); }
		}

		public bool IsEnabledContrastSlider
		{
			get { return _isEnabledContrastSlider; }
			set { SetProperty(ref _isEnabledContrastSlider, value); }
		}

		public bool IsEnabledSaturationSlider
		{
			get { return _isEnabledSaturationSlider; }
			set { SetProperty(ref _isEnabledSaturationSlider, value); }
		}

		/// <summary>
		/// Created lazily. Starting a drag disables the other two sliders so only one value changes
		/// at a time, and begins ignoring voice interaction; the matching completed command ends
		/// it, so the two must stay paired.
		/// </summary>
		public DelegateCommand BrightnessSliderDragStartedCommand
		{
			get
			{
				if (_brightnessSliderDragStartedCommand == null)
				{
					_brightnessSliderDragStartedCommand = new DelegateCommand( () =>
					{
						IsEnabledContrastSlider = false;
						IsEnabledSaturationSlider = false;
						App.ApplicationCurrentDataModel.ApplicationLinkDataModel.BeginIgnoringOpenVoiceInteraction();
					} );
				}
				return _brightnessSliderDragStartedCommand;
			}
		}

		/// <summary>
		/// Reverses the started command: it ends ignoring voice interaction and re-enables the
		/// other two sliders.
		/// </summary>
		public DelegateCommand BrightnessSliderDragCompletedCommand
		{
			get
			{
				if (_brightnessSliderDragCompletedCommand == null)
				{
					_brightnessSliderDragCompletedCommand = new DelegateCommand(() =>
					{
						App.ApplicationCurrentDataModel.ApplicationLinkDataModel.EndIgnoringOpenVoiceInteraction();
						IsEnabledContrastSlider = true;
						IsEnabledSaturationSlider = true;
					});
				}
				return _brightnessSliderDragCompletedCommand;
			}
		}

		public DelegateCommand ContrastSliderDragStartedCommand
		{
			get
			{
				if (_contrastSliderDragStartedCommand == null)
				{
					_contrastSliderDragStartedCommand = new DelegateCommand(() =>
					{
						IsEnabledBrightnessSlider = false;
						IsEnabledSaturationSlider = false;
						App.ApplicationCurrentDataModel.ApplicationLinkDataModel.BeginIgnoringOpenVoiceInteraction();
					});
				}
				return _contrastSliderDragStartedCommand;
			}
		}

		public DelegateCommand ContrastSliderDragCompletedCommand
		{
			get
			{
				if (_contrastSliderDragCompletedCommand == null)
				{
					_contrastSliderDragCompletedCommand = new DelegateCommand(() =>
					{
						App.ApplicationCurrentDataModel.ApplicationLinkDataModel.EndIgnoringOpenVoiceInteraction();
						IsEnabledBrightnessSlider = true;
						IsEnabledSaturationSlider = true;
					});
				}
				return _contrastSliderDragCompletedCommand;
			}
		}

		public DelegateCommand SaturationSliderDragStartedCommand
		{
			get
			{
				if (_saturationSliderDragStartedCommand == null)
				{
					_saturationSliderDragStartedCommand = new DelegateCommand(() =>
					{
						IsEnabledBrightnessSlider = false;
						IsEnabledContrastSlider = false;
						App.ApplicationCurrentDataModel.ApplicationLinkDataModel.BeginIgnoringOpenVoiceInteraction();
					});
				}
				return _saturationSliderDragStartedCommand;
			}
		}

		public DelegateCommand SaturationSliderDragCompletedCommand
		{
			get
			{
				if (_saturationSliderDragCompletedCommand == null)
				{
					_saturationSliderDragCompletedCommand = new DelegateCommand(() =>
					{
						App.ApplicationCurrentDataModel.ApplicationLinkDataModel.EndIgnoringOpenVoiceInteraction();
						IsEnabledBrightnessSlider = true;
						IsEnabledContrastSlider = true;
					});
				}
				return _saturationSliderDragCompletedCommand;
			}
		}

		public DelegateCommand ResetCommand
		{
			get
			{
				if (_resetCommand == null)
				{
					_resetCommand = new DelegateCommand(ExecuteResetCommand);
				}
				return _resetCommand;
			}
		}

		public DelegateCommand DoneCommand
		{
			get
			{
				if (_doneCommand == null)
				{
					_doneCommand = new DelegateCommand(ExecuteDoneCommand);
				}
				return _doneCommand;
			}
		}

		#endregion

		#region Override Properties

		public override bool VoiceInteractionConfirmDeselectAllPhotos { get { return true; } }
		public override bool VoiceInteractionUseLayoutCategoryFromPreference { get { return true; } }

		#endregion

		#endregion

		#region Constructors

		/// <summary>
		/// All three sliders start enabled; only the drag commands turn them off.
		/// </summary>
		public LayoutPhotoAdjustViewModel()
		{
			Title = LocalizeStrings.gl_PhotoAdjust_Title;

			IsEnabledBrightnessSlider = true;
			IsEnabledContrastSlider = true;
			IsEnabledSaturationSlider = true;
		}

		~LayoutPhotoAdjustViewModel()
		{
			BaseImageForm = null;
		}

		#endregion

		#region Override Methods

		public override void Initialize(object param)
		{
			base.Initialize(param);

			// Only a Tuple of exactly these three types is accepted; otherwise _page stays null
			// and OnImageAreaSizeChanged and ExecuteDoneCommand skip their work.
			if (param != null && typeof(Tuple<LayoutPage, int, ReflectPhotoAdjustDelegate>).IsAssignableFrom(param.GetType()))
			{
				var data = (Tuple<LayoutPage, int, ReflectPhotoAdjustDelegate>)param;
				_page = data.Item1;
				_imageIndex = data.Item2;
				_reflectDelegate = data.Item3;
				// The page reads the settings when it appears, before its image area is laid out
				ColorAdjustSettings = new ColorAdjustSettings(_page.ImageForms[_imageIndex].ColorAdjustSettings);
			}
		}

		public override void OnAppearing()
		{
			// Clears any ignoring state left from earlier Begin calls before the base appearance
			// logic runs.
			App.ApplicationCurrentDataModel.ApplicationLinkDataModel.ClearIgnoringOpenVoiceInteraction();
			base.OnAppearing();
		}

		#endregion

		#region Public Methods

		public void OnImageAreaSizeChanged(Rectangle imageAreaRect)
		{
			// Voice interaction is ignored for the whole recomputation; the End call at the bottom
			// is reached whether or not the guard passes.
			App.ApplicationCurrentDataModel.ApplicationLinkDataModel.BeginIgnoringOpenVoiceInteraction();

			if (_page != null && 0 <= _imageIndex)
			{
				var index = _imageIndex;
				var imageForm = _page.ImageForms[index];

				float margin = 0f;
				// Only a tablet takes a nonzero-capable margin; on a phone margin stays 0 before
				// scaling.
				if (IsTablet)
				{
					margin = ClipAreaMarginTablet;
				}
				margin *= UIUtils.ScreenScale();

				// The image area inset by the margin on every side.
				var clipArea = new Rectangle(margin, margin, imageAreaRect.Width - (margin * 2f), imageAreaRect.Height - (margin * 2f));

				var trimmingSize = LayoutTrimmingViewModel.GetOriginalTrimmingSize(_page.LayoutMap, index);

				var widthRatio = clipArea.Width / trimmingSize.Width;
				var heightRatio = clipArea.Height / trimmingSize.Height;
				// The smaller ratio fits the trimming size inside the clip area while keeping its
				// aspect. For example, a 300x400 area and a 600x400 trimming size give 0.5 and 1,
				// so the ratio is 0.5.
				var ratio = Math.Min(widthRatio, heightRatio);

				var clipWidth = trimmingSize.Width * ratio;
				var clipHeight = trimmingSize.Height * ratio;
				// The fitted clip is centered in the image area; in the example a 300x200 clip
				// sits at (0, 100).
				ClipRect = new Rectangle((imageAreaRect.Width - clipWidth) / 2d, (imageAreaRect.Height - clipHeight) / 2d, clipWidth, clipHeight);

				_baseImageRatio = ratio;

				// The base image bounds are mapped through the form's default matrix, then scaled
				// by the same ratio as the clip so the two stay proportional.
				var originalImageRect = imageForm.DefaultMatrix.MapRect(new RectangleF(0, 0, imageForm.BaseImage.Width, imageForm.BaseImage.Height));
				var imageWidth = originalImageRect.Width * _baseImageRatio;
				var imageHeight = originalImageRect.Height * _baseImageRatio;
				// Centered like the clip rectangle, so the image and the clip share a center
				// before translation is applied.
				ImageRect = new Rectangle((imageAreaRect.Width - imageWidth) / 2d, (imageAreaRect.Height - imageHeight) / 2d, imageWidth, imageHeight);

				Scale = imageForm.Scale;
				Rotation = imageForm.Angle;

				// Translation is stored in trimming units and converted to view units here.
				var x = (float)(imageForm.Translate.X * _baseImageRatio);
				var y = (float)(imageForm.Translate.Y * _baseImageRatio);
				Translation = new PointF(x, y);

				// A null settings object yields 0 for all three values.
				var adjust = imageForm?.ColorAdjustSettings;
				BrightnessValue = adjust?.Luminanse ?? 0;
				ContrastValue = adjust?.Contrast ?? 0;
				SaturationValue = adjust?.Saturation ?? 0;

				// Assigned after geometry and color values are set, once everything else for the
				// slot is loaded.
				BaseImageForm = imageForm;
			}

			App.ApplicationCurrentDataModel.ApplicationLinkDataModel.EndIgnoringOpenVoiceInteraction();
		}

		#endregion

		#region Private Methods

		private void ExecuteResetCommand()
		{
			// Only the color settings and the three slider values are reset; scale, rotation and
			// translation are left as they are.
			ColorAdjustSettings = new ColorAdjustSettings();

			BrightnessValue = 0;
			ContrastValue = 0;
			SaturationValue = 0;
		}

		private async void ExecuteDoneCommand()
		{
			// Re-entry guard; the flag is set before the first await so a second tap during the
			// pop returns here.
			if (_isExecuteDone) return;
			App.ApplicationCurrentDataModel.ApplicationLinkDataModel.BeginIgnoringOpenVoiceInteraction();
			_isExecuteDone = true;

			try
			{
				// If another page is on top, nothing is reported, but the finally block still
				// clears the flag and ends ignoring.
				if (NavigationService.Instance.CurrentPage.GetType() != typeof(LayoutPhotoAdjustPage))
				{
					return;
				}

				if (_page != null && 0 <= _imageIndex)
				{
					// Only the three color values are reported; scale, rotation and translation
					// are not part of the result.
					var result = new PhotoAdjustResultArgs()
					{
						Brightness = BrightnessValue,
						Contrast = ContrastValue,
						Saturation = SaturationValue,
					};
					_reflectDelegate?.Invoke(result);
				}

				// The page is popped before the image form reference is dropped.
				await PopAsync(null, true);

                BaseImageForm = null;
            }
			finally
			{
				// Runs on every exit path, including the early return, so Done can run again and
				// the Begin call above is always matched.
				_isExecuteDone = false;
				App.ApplicationCurrentDataModel.ApplicationLinkDataModel.EndIgnoringOpenVoiceInteraction();
			}
		}

		#endregion
	}
}
