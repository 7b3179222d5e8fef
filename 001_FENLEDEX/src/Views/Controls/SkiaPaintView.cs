/*
 * Implements a finger-painting surface: touch events build SkiaSharp paths, and an SKCanvasView
 * redraws them on demand. Each touch id gets its own in-progress polyline, keyed by touch id,
 * which copies the current stroke settings when it is pressed. On release the polyline moves into
 * the bindable CompletedPolylines collection. Any change to a completed collection raises a static
 * event, which makes every view attached to a parent invalidate its canvas. Points are stored in
 * canvas pixels divided by ScaleFactor, and the paint handler scales the canvas back up, so
 * strokes follow zoom changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using FENLEDEX.Common;
using FENLEDEX.Models.Layout.DecorationItem;
using FENLEDEX.Library.Log;

namespace FENLEDEX.Views.Controls
{
    public class SkiaPaintView : AbsoluteLayout, IDisposable
    {
        #region BindableProparties
        /// <summary>
        /// Each property-changed callback routes the new value through the CLR setter, so the
        /// setter's side effects run whether the value comes from a binding or from code.
        /// </summary>
        public static readonly BindableProperty LineColorProperty = BindableProperty.Create("LineColor", typeof(Color),
            typeof(SkiaPaintView), Color.Black, BindingMode.TwoWay, null, (bindable, oldValue, newValue) =>
            {
                var view = (SkiaPaintView)bindable;
                view.LineColor = (Color)newValue;
            });

        public Color LineColor
        {
            get { return (Color)GetValue(LineColorProperty); }
            set
            {
                SetValue(LineColorProperty, value);
                // Only the shared template paint changes; strokes already in progress or completed
                // keep the color they copied when pressed.
                _paint.Color = value.ToSKColor();
            }
        }

        public static readonly BindableProperty LineWidthProperty = BindableProperty.Create("LineWidth",
            typeof(float), typeof(SkiaPaintView), 0f, BindingMode.TwoWay, null, (bindable, oldValue, newValue) =>
            {
                var view = (SkiaPaintView)bindable;
                view.LineWidth = (float)newValue;
            });

        public float LineWidth
        {
            get { return (float)GetValue(LineWidthProperty); }
            set
            {
                SetValue(LineWidthProperty, value);
                // The stored stroke width is in device pixels, e.g. LineWidth 3 with a screen
                // scale of 2 gives a StrokeWidth of 6.
                _paint.StrokeWidth = value * UIUtils.ScreenScale();
            }
        }

        public static readonly BindableProperty IsBlurEnabledProperty = BindableProperty.Create("IsBlurEnabled",
            typeof(bool), typeof(SkiaPaintView), false, BindingMode.OneWay, null, (bindable, oldValue, newValue) =>
            {
                var view = (SkiaPaintView)bindable;
                view.IsBlurEnabled = (bool)newValue;
            });

        public bool IsBlurEnabled
        {
            get { return (bool)GetValue(IsBlurEnabledProperty); }
            set
            {
                SetValue(IsBlurEnabledProperty, value);

                if (value)
                {
                    // The blur filter is only handed to polylines created on later presses, so
                    // toggling it never alters strokes already drawn.
                    _filter = SKMaskFilter.CreateBlur(SKBlurStyle.Normal, 10);
                }
                else
                {
                    _filter = null;
                }
            }
        }

        public static readonly BindableProperty IsEraserEnabledProperty = BindableProperty.Create("IsEraserEnabled",
            typeof(bool), typeof(SkiaPaintView), false, BindingMode.OneWay, null, (bindable, oldValue, newValue) =>
            {
                var view = (SkiaPaintView)bindable;
                view.IsEraserEnabled = (bool)newValue;
            });

        public bool IsEraserEnabled
        {
            get { return (bool)GetValue(IsEraserEnabledProperty); }
            set
            {
                SetValue(IsEraserEnabledProperty, value);

                if (value)
                {
                    // With Src, stroke pixels replace what lies beneath instead of blending over
                    // it, which is how eraser strokes overwrite earlier paint.
                    _paint.BlendMode = SKBlendMode.Src;
                }
                else
                {
                    _paint.BlendMode = SKBlendMode.SrcOver;
                }
            }
        }

        public static readonly BindableProperty IsTouchEnabledProperty = BindableProperty.Create("IsTouchEnabled",
            typeof(bool), typeof(SkiaPaintView), false, BindingMode.OneWay, null, (bindable, oldValue, newValue) =>
            {
                var view = (SkiaPaintView)bindable;
                view.IsTouchEnabled = (bool)newValue;
            });

        public bool IsTouchEnabled
        {
            get { return (bool)GetValue(IsTouchEnabledProperty); }
            set
            {
                // When touch is disabled the layout becomes input-transparent, so touches pass
                // through to views beneath instead of reaching the touch effect.
                InputTransparent = !value;
                SetValue(IsTouchEnabledProperty, value);
            }
        }

        public static readonly BindableProperty PaintModeProperty = BindableProperty.Create("PaintMode",
            typeof(PaintMode), typeof(SkiaPaintView), PaintMode.None, BindingMode.TwoWay, null,
            (bindable, oldValue, newValue) =>
            {
                var view = (SkiaPaintView)bindable;
                view.PaintMode = (PaintMode)newValue;
            });

        public PaintMode PaintMode
        {
            get { return (PaintMode)GetValue(PaintModeProperty); }
            set
            {
                // Switching to PaintMode.None first commits every unfinished stroke into
                // CompletedPolylines, so nothing stays stuck in the in-progress dictionary.
                if (value == PaintMode.None) ConfirmProgressPolylines();
                SetValue(PaintModeProperty, value);
            }
        }

        /// <summary>
        /// Holds strokes whose finger is still down, keyed by the touch id from the tracking
        /// effect; several keys can exist at once during multi-touch.
        /// </summary>
        Dictionary<long, PaintPolyline> _inProgressPolylines = new Dictionary<long, PaintPolyline>();
        public static readonly BindableProperty CompletedPolylinesProperty =
            BindableProperty.Create("CompletedPolylines", typeof(ObservableCollection<PaintPolyline>), typeof(SkiaPaintView),
                new ObservableCollection<PaintPolyline>(), BindingMode.TwoWay, null,
                (bindable, oldValue, newValue) =>
                {
                    var view = (SkiaPaintView)bindable;
                    var newValueCollection = (ObservableCollection<PaintPolyline>)newValue;
                    var oldValueCollection = (ObservableCollection<PaintPolyline>)oldValue;

                    view.CompletedPolylines = newValueCollection;

                    // The collection handler is static and only raises the shared
                    // NotifyUpdatePaintSurface event, so subscribing the new collection and
                    // unsubscribing the old one keeps only the bound collection driving redraws.
                    if (newValueCollection != null)
                    {
                        // Subscribe to the CollectionChanged event.
                        newValueCollection.CollectionChanged += CompletedPolylinesCollection_CollectionChanged;
                    }
                    if (oldValueCollection != null)
                    {
                        // Unsubscribe from the CollectionChanged event on the old collection.
                        oldValueCollection.CollectionChanged -= CompletedPolylinesCollection_CollectionChanged;
                    }
                });

        public ObservableCollection<PaintPolyline> CompletedPolylines
        {
            get { return (ObservableCollection<PaintPolyline>)GetValue(CompletedPolylinesProperty); }
            set
            {
                SetValue(CompletedPolylinesProperty, value);
                // Replacing the whole collection raises no CollectionChanged event, so the surface
                // is invalidated here directly.
                _canvasView.InvalidateSurface();
            }
        }

        public static readonly BindableProperty ScaleFactorProperty = BindableProperty.Create(
            propertyName: "ScaleFactor",
            returnType: typeof(float),
            declaringType: typeof(SkiaPaintView),
            defaultValue: 0f, BindingMode.TwoWay, null,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                var view = (SkiaPaintView)bindable;
                view.ScaleFactor = (float)newValue;
            });

        public float ScaleFactor
        {
            get { return (float)GetValue(ScaleFactorProperty); }
            set
            {
                SetValue(ScaleFactorProperty, value);
                _canvasView.InvalidateSurface();
                // Both redraw and relayout are needed, because the scale affects the drawing
                // transform in the paint handler and the canvas size in SetLayout.
                SetLayout();

            }
        }

        public static readonly BindableProperty MaxCanvasWidthProperty = BindableProperty.Create("MaxCanvasWidth",
            typeof(float), typeof(SkiaPaintView), 0f, BindingMode.OneWay, null, (bindable, oldValue, newValue) =>
            {
                var view = (SkiaPaintView)bindable;
                view.MaxCanvasWidth = (float)newValue;
            });

        public float MaxCanvasWidth
        {
            get { return (float)GetValue(MaxCanvasWidthProperty); }
            // Setting either maximum re-runs SetLayout, which only switches to a fixed size once
            // both are non-zero.
            set { SetValue(MaxCanvasWidthProperty, value); SetLayout(); }
        }

        public static readonly BindableProperty MaxCanvasHeightProperty = BindableProperty.Create("MaxCanvasHeight",
            typeof(float), typeof(SkiaPaintView), 0f, BindingMode.OneWay, null, (bindable, oldValue, newValue) =>
            {
                var view = (SkiaPaintView)bindable;
                view.MaxCanvasHeight = (float)newValue;
            });

        public float MaxCanvasHeight
        {
            get { return (float)GetValue(MaxCanvasHeightProperty); }
            set { SetValue(MaxCanvasHeightProperty, value); SetLayout(); }
        }

        #endregion

        TouchTracking.TouchEffect _touchEffect;
        SKCanvasView _canvasView;
        /// <summary>
        /// Serializes paint-surface rendering; touch handling does not take this lock.
        /// </summary>
        object _drawLock = new object();
        SKPaint _paint;
        SKMaskFilter _filter;
        /// <summary>
        /// One flag shared by all touch ids; it records whether any Moved event extended a stroke,
        /// and Released uses it to decide whether to add a final point.
        /// </summary>
        bool _isPaintLine;
        public SkiaPaintView()
        {
            DebugLog.Verbose(this, $"Called Constructor");
            _canvasView = new SKCanvasView();
            _canvasView.PaintSurface += OnCanvasViewPaintSurface;
            // The handler is subscribed to the static event here and again in OnParentSet, which
            // removes it first so it is never attached twice.
            NotifyUpdatePaintSurface += SkiaPaintView_NotifyUpdatePaintSurface;
            Children.Add(_canvasView);

            _paint = new SKPaint
            {
                Style = SKPaintStyle.Stroke,
                IsAntialias = true,
                StrokeCap = SKStrokeCap.Round,
                StrokeJoin = SKStrokeJoin.Round,
            };

            // Capture keeps touch events flowing to this view after the finger leaves its bounds,
            // so Moved and Released arrive for the stroke that began here.
            _touchEffect = new TouchTracking.TouchEffect()
            {
                Capture = true
            };
            _touchEffect.TouchAction += OnTouchEffectAction;
            Effects.Add(_touchEffect);
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            // Unsubscribing first and re-subscribing only while parented means detached views stop
            // redrawing on notifications from any instance's collection.
            NotifyUpdatePaintSurface -= SkiaPaintView_NotifyUpdatePaintSurface;
            if (Parent != null && _canvasView != null)
            {
                NotifyUpdatePaintSurface += SkiaPaintView_NotifyUpdatePaintSurface;
            }
        }

        ~SkiaPaintView()
        {
            DebugLog.Verbose(this, $"Called Destructor");
            // The finalizer only detaches the touch effect; SkiaSharp objects are released by
            // Dispose.
            _touchEffect.TouchAction -= OnTouchEffectAction;
            Effects.Remove(_touchEffect);
            _touchEffect = null;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Detaches the static collection handler from the current collection so it no longer
            // raises the shared notification for this view.
            CompletedPolylines.CollectionChanged -= CompletedPolylinesCollection_CollectionChanged;
            NotifyUpdatePaintSurface -= SkiaPaintView_NotifyUpdatePaintSurface;

            foreach (var polyline in _inProgressPolylines.Values)
            {
                // In-progress strokes are disposed because they never reached CompletedPolylines;
                // completed strokes are left to the owner of that collection.
                polyline.Dispose();
            }
            _inProgressPolylines = null;

            if (_touchEffect != null)
            {
                _touchEffect.TouchAction -= OnTouchEffectAction;
                Effects.Remove(_touchEffect);
                _touchEffect = null;
            }

            if (_canvasView != null)
            {
                _canvasView.PaintSurface -= OnCanvasViewPaintSurface;
                _canvasView = null;
            }

            _filter?.Dispose(); _filter = null;
            _paint?.Dispose(); _paint = null;
        }

        /// <summary>
        /// Without both maxima the canvas fills the layout proportionally, centered; with both set
        /// it gets an absolute size scaled by ScaleFactor, e.g. 400 by 300 at 0.5 becomes 200 by
        /// 150, still centered by proportional position.
        /// </summary>
        void SetLayout()
        {
            // 初期値
            var layoutBounds = new Rectangle(0.5, 0.5, 1, 1);
            var layoutFlags = AbsoluteLayoutFlags.All;

            // 上限値未入力の場合は以下を実行しない
            if (!MaxCanvasWidth.Equals(0) && !MaxCanvasHeight.Equals(0))
            {
                // 上限値が入ってきた場合は値の変更適用のみ
                var width = MaxCanvasWidth * ScaleFactor;
                var height = MaxCanvasHeight * ScaleFactor;
                _canvasView.WidthRequest = width;
                _canvasView.HeightRequest = height;
                layoutBounds.Width = width;
                layoutBounds.Height = height;
                layoutFlags = AbsoluteLayoutFlags.PositionProportional;
                _canvasView.HorizontalOptions = LayoutOptions.Center;
                _canvasView.VerticalOptions = LayoutOptions.Center;
            }

            // 最後に反映
            AbsoluteLayout.SetLayoutFlags(_canvasView, layoutFlags);
            AbsoluteLayout.SetLayoutBounds(_canvasView, layoutBounds);
        }

        /// <summary>
        /// Each Add raises CollectionChanged, so every committed stroke triggers a redraw
        /// notification before the dictionary is cleared.
        /// </summary>
        public void ConfirmProgressPolylines()
        {
            _isPaintLine = false;
            foreach (var key in _inProgressPolylines.Keys)
            {
                CompletedPolylines.Add(_inProgressPolylines[key]);
            }
            _inProgressPolylines.Clear();
        }

        /// <summary>
        /// Static, so a change to any view's completed collection invalidates every view currently
        /// subscribed, not only the one that owns that collection.
        /// </summary>
        static event EventHandler<EventArgs> NotifyUpdatePaintSurface;

        /// <summary>
        /// Maps view units to canvas pixels using the ratio of pixel size to view size; e.g. a 600
        /// px canvas in a 300-unit view turns x = 100 into 200.
        /// </summary>
        SKPoint ConvertToPixelUsingPoint(Point pt)
        {
            return new SKPoint(
                (float)(_canvasView.CanvasSize.Width * pt.X / _canvasView.Width),
                (float)(_canvasView.CanvasSize.Height * pt.Y / _canvasView.Height));
        }

        void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            lock (_drawLock)
            {
                try
                {
                    // The canvas is cleared and everything is redrawn on each pass, since no
                    // earlier bitmap is kept.
                    SKCanvas canvas = args.Surface.Canvas;
                    canvas.Clear();
                    // A ScaleFactor of 0 is the unset default and is treated as 1, matching the
                    // division in the touch handler.
                    canvas.Scale(ScaleFactor.Equals(0) ? 1 : ScaleFactor);

                    PaintRenderer.DrawPaint(canvas, CompletedPolylines);
                    // In-progress strokes are drawn after completed ones, so live strokes appear
                    // on top.
                    PaintRenderer.DrawPaint(canvas, _inProgressPolylines.Values);
                }
                catch (Exception e)
                {
                    DebugLog.Error(this, e);
                }
            }
        }

        void OnTouchEffectAction(object sender, TouchTracking.TouchActionEventArgs args)
        {
            try
            {
                // たまに横表示にした際に座標がズレるため必要
                var scale = ScaleFactor;
                if (ScaleFactor.Equals(0))
                {
                    scale = 1;
                }

                // 座標補正しているのは、ポイントと線描写のタイミングが合わないため
                var x = (args.Location.X - _canvasView.X) / (double)scale;
                var y = (args.Location.Y - _canvasView.Y) / (double)scale;

                switch (args.Type)
                {
                    case TouchTracking.TouchActionType.Pressed:
                        // A repeated Pressed for an id that is already tracked is ignored, so an
                        // existing stroke is never overwritten.
                        if (!_inProgressPolylines.ContainsKey(args.Id))
                        {
                            // The stroke copies color, width, filter and blend mode from the
                            // template paint now, so later property changes do not alter it.
                            var polyline = new PaintPolyline
                            {
                                StrokeColor = _paint.Color,
                                StrokeWidth = _paint.StrokeWidth,
                                MaskFilter = _filter,
                                BlendMode = _paint.BlendMode
                            };

                            polyline.Path.MoveTo(ConvertToPixelUsingPoint(new Point(x, y)));
                            _inProgressPolylines.Add(args.Id, polyline);
                            _canvasView.InvalidateSurface();
                        }
                        break;
                    case TouchTracking.TouchActionType.Moved:
                        // Moves for ids without a pressed stroke, such as touches that began while
                        // PaintMode was switched to None, are ignored.
                        if (_inProgressPolylines.ContainsKey(args.Id))
                        {
                            _isPaintLine = true;
                            _inProgressPolylines[args.Id].Path.LineTo(ConvertToPixelUsingPoint(new Point(x, y)));
                            _canvasView.InvalidateSurface();
                        }
                        break;
                    case TouchTracking.TouchActionType.Released:
                        if (_inProgressPolylines.ContainsKey(args.Id))
                        {
                            // If no movement was recorded the stroke is only a MoveTo, so a LineTo
                            // to the release point gives it a segment, which the round caps render
                            // as a dot for a tap.
                            if (_isPaintLine)
                            {
                                CompletedPolylines.Add(_inProgressPolylines[args.Id]);
                                _isPaintLine = false;
                            }
                            else
                            {
                                _inProgressPolylines[args.Id].Path.LineTo(ConvertToPixelUsingPoint(new Point(x, y)));
                                CompletedPolylines.Add(_inProgressPolylines[args.Id]);
                            }

                            // The stroke object now lives in CompletedPolylines, so it is only
                            // removed from the dictionary here, not disposed.
                            _inProgressPolylines.Remove(args.Id);
                            _canvasView.InvalidateSurface();
                        }
                        break;
                    case TouchTracking.TouchActionType.Cancelled:
                        if (_inProgressPolylines.ContainsKey(args.Id))
                        {
                            // A cancelled stroke is dropped without being committed or disposed.
                            _isPaintLine = false;
                            _inProgressPolylines.Remove(args.Id);
                            _canvasView.InvalidateSurface();
                        }
                        break;
                    case TouchTracking.TouchActionType.Entered:
                    case TouchTracking.TouchActionType.Exited:
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                // Any failure resets the shared movement flag so the next release is not misread,
                // and the exception is only logged.
                _isPaintLine = false;
                DebugLog.Error(this, e);
            }
        }

        static void CompletedPolylinesCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Reset:
                    // Move is skipped because reordering alone raises no redraw here; the original
                    // sender is passed through, though handlers ignore it.
                    NotifyUpdatePaintSurface?.Invoke(sender, new EventArgs());
                    break;
                case NotifyCollectionChangedAction.Move:
                default:
                    break;
            }
        }

        void SkiaPaintView_NotifyUpdatePaintSurface(object sender, EventArgs e)
        {
            // Invalidation only schedules a repaint; the drawing happens later in
            // OnCanvasViewPaintSurface.
            _canvasView.InvalidateSurface();
        }
    }

    #region SkiaPaintViewPaintRenderer
    public static class PaintRenderer
    {
        /// <summary>
        /// Reuses one paint object for the whole call and overwrites its stroke settings for each
        /// polyline; an exception is logged and ends drawing for the rest of that sequence.
        /// </summary>
        public static void DrawPaint(SKCanvas canvas, IEnumerable<PaintPolyline> polylines)
        {
            try
            {
                SKPaint paint = new SKPaint
                {
                    Style = SKPaintStyle.Stroke,
                    IsAntialias = true,
                    StrokeCap = SKStrokeCap.Round,
                    StrokeJoin = SKStrokeJoin.Round,
                };

                foreach (var polyline in polylines)
                {
                    paint.Color = polyline.StrokeColor;
                    paint.StrokeWidth = polyline.StrokeWidth;
                    paint.MaskFilter = polyline.MaskFilter;
                    paint.BlendMode = polyline.BlendMode;

                    canvas.DrawPath(polyline.Path, paint);
                }
            }
            catch (Exception e)
            {
                DebugLog.Error(null, e);
            }
        }
    }
    #endregion

    #region SkiaPaintViewPaintPolyLine
    /// <summary>
    /// Holds one stroke: its path in canvas pixels at scale 1 plus the paint settings copied when
    /// it began.
    /// </summary>
    public class PaintPolyline
    {
        public SKPath Path { get; set; }
        public SKColor StrokeColor { get; set; }
        public float StrokeWidth { get; set; }
        public SKMaskFilter MaskFilter { get; set; }
        public SKBlendMode BlendMode { get; set; }

        public PaintPolyline()
        {
            Path = new SKPath();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Disposing also disposes the mask filter, which is the same object held by the view's
            // _filter field and may be shared by other strokes.
            if (Path != null) { Path.Dispose(); Path = null; }
            if (MaskFilter != null) { MaskFilter.Dispose(); MaskFilter = null; }
        }
    }
    #endregion
}
