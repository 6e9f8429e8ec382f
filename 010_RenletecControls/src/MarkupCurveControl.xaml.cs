/*
 * Edits a closed 25-point profile curve through three text boxes and a draggable chart. The curve
 * has a node at every third index, listed per markup ID in kProfileCvMap, with a handle on either
 * side, and index 24 moves together with index 0 at the seam. ChangeMarkupRoot picks which three
 * markups are shown and builds m_chartMapping, the 13 curve indices the chart draws. UpdateBinding
 * then copies curve values into the data points and chart points. Edits flow the other way:
 * data-point changes and mouse drags write into ProfileCurve, and a change notification from that
 * list calls UpdateBinding again.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Markup;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Linq;
using Renletec.Common.Utility;
using Renletec.Controls.Resources;
using Strings = Renletec.Controls.Resources.Strings;
using Renletec.Controls.Charting;

namespace Renletec.Controls
{
  /// <summary>
  /// Interaction logic for MarkupCurveControl.xaml
  /// </summary>
  public partial class MarkupCurveControl : MarkupControl
  {
    /// <summary>
    /// ChartPoints wraps m_chartPoints before InitializeComponent runs, so any binding created
    /// there finds a collection. Setting the DataContext makes layoutRoot's bindings resolve
    /// against this control.
    /// </summary>
    public MarkupCurveControl()
    {
      ChartPoints = new ReadOnlyObservableCollection<Point>(m_chartPoints);
      InitializeComponent();

      layoutRoot.DataContext = this;

      // SetupBinding hooks the data points' ValueChanged before ChangeMarkupRoot assigns their
      // IDs. Without ChangeMarkupRoot, m_chartMapping would stay all zeros and the data points
      // would have no names.
      SetupBinding();

      // Initialize marker order
      ChangeMarkupRoot();
    }

    /// <summary>
    /// Identifies the <see cref="CaptionStyle"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty CaptionStyleProperty =
      DependencyProperty.Register("CaptionStyle",
                                  typeof(Style),
                                  typeof(MarkupCurveControl),
                                  new UIPropertyMetadata(null)
                                  );

    /// <summary>
    /// Gets or sets the style of the control caption (header labels).
    /// </summary>
    public Style CaptionStyle
    {
      get { return (Style)GetValue(CaptionStyleProperty); }
      set { SetValue(CaptionStyleProperty, value); }
    }

    /// <summary>
    /// Identifies the <see cref="ScrollButtonStyle"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty ScrollButtonStyleProperty =
      DependencyProperty.Register("ScrollButtonStyle",
                                  typeof(Style),
                                  typeof(MarkupCurveControl),
                                  new UIPropertyMetadata(null)
                                  );

    /// <summary>
    /// Gets or sets the style of the markup axes scroll button.
    /// </summary>
    public Style ScrollButtonStyle
    {
      get { return (Style)GetValue(ScrollButtonStyleProperty); }
      set { SetValue(ScrollButtonStyleProperty, value); }
    }

    /// <summary>
    /// Next and Prev rotate which three markups are shown. OnScrollCanExecute enables them only
    /// while HasData is true.
    /// </summary>
    public static readonly RoutedCommand NextCommand = new RoutedCommand("Next", typeof(MarkupCurveControl));
    public static readonly RoutedCommand PrevCommand = new RoutedCommand("Prev", typeof(MarkupCurveControl));

    private static readonly DependencyPropertyKey HasDataPropertyKey =
      DependencyProperty.RegisterReadOnly("HasData",
                                          typeof(bool),
                                          typeof(MarkupCurveControl),
                                          new UIPropertyMetadata(false)
                                          );

    /// <summary>
    /// Identifies the <see cref="HasData"/> dependency property key.
    /// </summary>
    public static readonly DependencyProperty HasDataProperty = HasDataPropertyKey.DependencyProperty;

    /// <summary>
    /// True only while ProfileCurve holds a list, which ValidateProfileCurveValue limits to exactly
    /// kCurvePointCount points. It gates the scroll commands, UpdateBinding and edits coming from
    /// the data points.
    /// </summary>
    public bool HasData
    {
      get { return (bool)GetValue(HasDataProperty); }
      private set { SetValue(HasDataPropertyKey, value); }
    }

    /// <summary>
    /// The three markups shown side by side, as set in ChangeMarkupRoot: index 0 is the markup
    /// before m_currentMarkupRoot, 1 is the root itself and 2 is the one after.
    /// </summary>
    private readonly MarkupDataPoint[] m_dataPoints =
    {
      new MarkupDataPoint(), new MarkupDataPoint(), new MarkupDataPoint()
    };

    public MarkupDataPoint[] DataPoints
    {
      get { return m_dataPoints; }
    }

    /// <summary>
    /// Each change runs OnProfileCurveBindingChanged after ValidateProfileCurveValue has coerced
    /// the value; the last argument prohibits animation.
    /// </summary>
    public static readonly DependencyProperty ProfileCurveProperty =
      DependencyProperty.Register("ProfileCurve",
                                  typeof(IList<Point>),
                                  typeof(MarkupCurveControl),
                                  new UIPropertyMetadata(null, OnProfileCurveBindingChanged, ValidateProfileCurveValue, true)
                                  );

    public IList<Point> ProfileCurve
    {
      get { return (IList<Point>)GetValue(ProfileCurveProperty); }
      set { SetValue(ProfileCurveProperty, value); }
    }

    public static readonly DependencyProperty GridBrushProperty =
                DependencyProperty.Register("GridBrush",
                                            typeof(Brush),
                                            typeof(MarkupCurveControl),
                                            new UIPropertyMetadata(System.Windows.Media.Brushes.Black)
                                            );

    public Brush GridBrush
    {
      get { return (Brush)GetValue(GridBrushProperty); }
      set { SetValue(GridBrushProperty, value); }
    }

    public static readonly DependencyProperty CurveBrushProperty =
                DependencyProperty.Register("CurveBrush",
                                            typeof(Brush),
                                            typeof(MarkupCurveControl),
                                            new UIPropertyMetadata(System.Windows.Media.Brushes.Red)
                                            );

    public Brush CurveBrush
    {
      get { return (Brush)GetValue(CurveBrushProperty); }
      set { SetValue(CurveBrushProperty, value); }
    }

    /// <summary>
    /// Scale and translate are derived from the value converter's input range in
    /// OnValueConverterParamChanged. AffectsRender redraws the control when either changes.
    /// </summary>
    internal static readonly DependencyPropertyKey ProfileCurveScalePropertyKey =
      DependencyProperty.RegisterReadOnly("ProfileCurveScale",
                                          typeof(double),
                                          typeof(MarkupCurveControl),
                                          new FrameworkPropertyMetadata(-1.0, FrameworkPropertyMetadataOptions.AffectsRender)
                                          );

    internal static readonly DependencyPropertyKey ProfileCurveTranslatePropertyKey =
      DependencyProperty.RegisterReadOnly("ProfileCurveTranslate",
                                          typeof(double),
                                          typeof(MarkupCurveControl),
                                          new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender)
                                          );

    /// <summary>
    /// kCurvePointCount is the length a profile must have. kChartPointCount is the window of curve
    /// indices drawn, which spans five nodes three apart (the start node plus 12). kXRange is the X
    /// span of one turn of the closed curve, added or removed when an index wraps past the seam.
    /// </summary>
    private const int kCurvePointCount = 25;
    private const int kChartPointCount = 13;
    private const double kXRange = 8.0;

    private static readonly Point kPointZero = new Point(0, 0);

    private readonly ObservableCollection<Point> m_chartPoints =
        new ObservableCollection<Point>(Enumerable.Repeat(kPointZero, kChartPointCount));
    public ReadOnlyObservableCollection<Point> ChartPoints { get; private set; }

    public MarkupDataPoint[] DataPoints1 => m_dataPoints;

    /// <summary>
    /// Curve index of the node for each markup ID; nodes sit three apart, leaving the indices on
    /// either side for their handles.
    /// </summary>
    private static readonly int[] kProfileCvMap = { 00, 03, 06, 09, 12, 15, 18, 21 };
    /// <summary>
    /// m_chartMapping[i] is the curve index drawn as chart point i; m_currentMarkupRoot is the
    /// markup ID shown in the middle.
    /// </summary>
    private readonly int[] m_chartMapping = new int[kChartPointCount];
    private int m_currentMarkupRoot = 2;

    /// <summary>
    /// Taken from chartArea's resources in OnInitialized. Mouse drags use its ConvertBack to turn
    /// chart positions into curve coordinates.
    /// </summary>
    private IValueConverter m_coordConverter;

    /// <summary>
    /// How far each handle sits from its node after a double-click reset. kWrapOffset shifts an X
    /// by one full kXRange across the seam.
    /// </summary>
    private static readonly Vector kResetHandleOffset = new Vector(.33, 0);
    private static readonly Vector kWrapOffset = new Vector(kXRange, 0);

    /// <summary>
    /// Stopping routing and marking the event handled keeps an outer element from also deciding
    /// whether Next/Prev can run.
    /// </summary>
    private void OnScrollCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = HasData;
      e.ContinueRouting = false;
      e.Handled = true;
    }

    /// <summary>
    /// Moves the root one markup forward, wrapping to 0 past kMarkupMax - 1, then rebuilds names,
    /// mapping and displayed values.
    /// </summary>
    private void OnNextExecute(Object sender, ExecutedRoutedEventArgs e)
    {
      m_currentMarkupRoot = (m_currentMarkupRoot + 1) % kMarkupMax;
      ChangeMarkupRoot();
      UpdateBinding();
    }

    private void OnPrevExecute(Object sender, ExecutedRoutedEventArgs e)
    {
      // Adding kMarkupMax before subtracting keeps the operand non-negative, because C# % keeps
      // the sign of the dividend. Root 0 therefore becomes kMarkupMax - 1.
      m_currentMarkupRoot = (m_currentMarkupRoot + kMarkupMax - 1) % kMarkupMax;
      ChangeMarkupRoot();
      UpdateBinding();
    }

    /// <summary>
    /// UpdateBinding clears this while it writes data point values, so the ValueChanged those
    /// writes raise is not turned back into curve edits.
    /// </summary>
    private bool m_allowUpdateFromDataPoint = true;

    /// <summary>
    /// Adjust markup point IDs and index map for rotation
    /// </summary>
    private void ChangeMarkupRoot()
    {
      // Setup data points (markup)
      m_dataPoints[0].MarkupID = (m_currentMarkupRoot + kMarkupMax - 1) % kMarkupMax;
      m_dataPoints[1].MarkupID = m_currentMarkupRoot;
      m_dataPoints[2].MarkupID = (m_currentMarkupRoot + 1) % kMarkupMax;

      // Names and backgrounds depend on the new IDs, so they are reapplied on every rotation.
      CustomizeDataPoint(m_dataPoints[0]);
      CustomizeDataPoint(m_dataPoints[1]);
      CustomizeDataPoint(m_dataPoints[2]);

      // Setup profile curve point index into the chart coordinates array
      int firstMarkup = (m_dataPoints[0].MarkupID + kMarkupMax - 1) % kMarkupMax;
      // The window starts at the node of the markup before data point 0. With data point 0 on ID
      // 1, the first markup is 0, so the window starts at curve index 0 and runs 0 to 12.
      m_chartMapping[0] = kProfileCvMap[firstMarkup];

      for (int i = 1; i < kChartPointCount; ++i)
      {
        // Taking the index modulo 24 skips index 24, which moves with index 0. A window starting
        // at 18 runs 18 to 23 and then 0 to 6.
        m_chartMapping[i] = (m_chartMapping[i - 1] + 1) % (kCurvePointCount - 1);
      }
    }

    /// <summary>
    /// Called when the value of the profile data binding is changed
    /// </summary>
    private void OnProfileChanged(IList<Point> oldValue, IList<Point> newValue)
    {
      // CollectionChangedEventManager is a weak event. Removing the old list's handler stops edits
      // to a detached list from refreshing this control.
      INotifyCollectionChanged inc = oldValue as INotifyCollectionChanged;
      if (inc != null)
      {
        CollectionChangedEventManager.RemoveHandler(inc, OnCurveChanged);
      }
      inc = newValue as INotifyCollectionChanged;
      if (inc != null)
      {
        CollectionChangedEventManager.AddHandler(inc, OnCurveChanged);
      }

      // A value that failed coercion arrives here as null, which clears HasData; UpdateBinding
      // then zeroes the chart.
      if (newValue != null)
      {
        HasData = true;
        UpdateBinding();
      }
      else
      {
        HasData = false;
        UpdateBinding();
      }
    }

    /// <summary>
    /// Sets the label, then the background, for the data point's markup ID. An ID that matches no
    /// case keeps its previous name.
    /// </summary>
    private void CustomizeDataPoint(MarkupDataPoint dataPoint)
    {
      switch (dataPoint.MarkupID)
      {
        case kMarkupF2: dataPoint.DisplayName = Strings.ID_MARKUP_F2; break;
          case kMarkupH2: dataPoint.DisplayName = Strings.ID_MARKUP_H2; break;
          case kMarkupAC: dataPoint.DisplayName = Strings.ID_MARKUP_AC; break;
          case kMarkupT2: dataPoint.DisplayName = Strings.ID_MARKUP_T2; break;
          case kMarkupF1: dataPoint.DisplayName = Strings.ID_MARKUP_F1; break;
          case kMarkupT1: dataPoint.DisplayName = Strings.ID_MARKUP_T1; break;
          case kMarkupLC: dataPoint.DisplayName = Strings.ID_MARKUP_LC; break;
          case kMarkupH1: dataPoint.DisplayName = Strings.ID_MARKUP_H1; break;
      }

      SetDataPointBackground(dataPoint);
    }

    /// <summary>
    /// Brushes are assigned by reference, so the brush-change overrides below call this again to
    /// pick up a replaced brush.
    /// </summary>
    private void SetDataPointBackground(MarkupDataPoint dataPoint)
    {
      switch (dataPoint.MarkupID)
      {
        case kMarkupF2: dataPoint.Background = HeelBrush; break;
          case kMarkupH2: dataPoint.Background = HeelBrush; break;
          case kMarkupAC: dataPoint.Background = MiddleBrush; break;
          case kMarkupT2: dataPoint.Background = ToeBrush; break;
          case kMarkupF1: dataPoint.Background = ToeBrush; break;
          case kMarkupT1: dataPoint.Background = ToeBrush; break;
          case kMarkupLC: dataPoint.Background = MiddleBrush; break;
          case kMarkupH1: dataPoint.Background = HeelBrush; break;
      }
    }

    /// <summary>
    /// Each text box commits to DataPoints[i].Value only on LostFocus, not on every keystroke.
    /// </summary>
    private void SetupBinding()
    {
      m_dataPoints[0].ValueChanged += OnDataPointValueChanged;
      m_dataPoints[1].ValueChanged += OnDataPointValueChanged;
      m_dataPoints[2].ValueChanged += OnDataPointValueChanged;

      SetupBindingForControl(txtDP0, TextBox.TextProperty, "DataPoints[0].Value", true, UpdateSourceTrigger.LostFocus);
      SetupBindingForControl(txtDP1, TextBox.TextProperty, "DataPoints[1].Value", true, UpdateSourceTrigger.LostFocus);
      SetupBindingForControl(txtDP2, TextBox.TextProperty, "DataPoints[2].Value", true, UpdateSourceTrigger.LostFocus);
    }

    /// <summary>
    /// Moves one curve point vertically and clamps Y to the converter's input range. With range
    /// 0..10, Y 9 plus 3 stores 10. Writing through the indexer lets a notifying list raise a
    /// change that calls UpdateBinding.
    /// </summary>
    private void OffsetCurvePoint(int index, double offsetY)
    {
      Point cvPt = ProfileCurve[index] + new Vector(0.0, offsetY);
      cvPt.Y = cvPt.Y.Clamp(ValueConverter.InputMinimum, ValueConverter.InputMaximum);
      ProfileCurve[index] = cvPt;
    }

    /// <summary>
    /// Each brush override reapplies the backgrounds of all three data points, since any of them
    /// may use the changed brush.
    /// </summary>
    protected override void OnHeelBrushChanged(Brush oldBrush, Brush newBrush)
    {
      base.OnHeelBrushChanged(oldBrush, newBrush);
      SetDataPointBackground(m_dataPoints[0]);
      SetDataPointBackground(m_dataPoints[1]);
      SetDataPointBackground(m_dataPoints[2]);
    }

    protected override void OnMiddleBrushChanged(Brush oldBrush, Brush newBrush)
    {
      base.OnMiddleBrushChanged(oldBrush, newBrush);
      SetDataPointBackground(m_dataPoints[0]);
      SetDataPointBackground(m_dataPoints[1]);
      SetDataPointBackground(m_dataPoints[2]);
    }

    protected override void OnToeBrushChanged(Brush oldBrush, Brush newBrush)
    {
      base.OnToeBrushChanged(oldBrush, newBrush);
      SetDataPointBackground(m_dataPoints[0]);
      SetDataPointBackground(m_dataPoints[1]);
      SetDataPointBackground(m_dataPoints[2]);
    }

    /// <summary>
    /// Without data, the chart points are reset to the origin. The text boxes' bindings are
    /// refreshed in both cases.
    /// </summary>
    protected override void UpdateBinding()
    {
      if (HasData)
      {
        try
        {
          // The finally block restores the flag even if an indexer throws.
          m_allowUpdateFromDataPoint = false;

          // Update data points
          m_dataPoints[0].Value = ProfileCurve[kProfileCvMap[m_dataPoints[0].MarkupID]].Y;
          m_dataPoints[1].Value = ProfileCurve[kProfileCvMap[m_dataPoints[1].MarkupID]].Y;
          m_dataPoints[2].Value = ProfileCurve[kProfileCvMap[m_dataPoints[2].MarkupID]].Y;

          // Update chart points
          m_chartPoints[0] = new Point(0, ProfileCurve[m_chartMapping[0]].Y);
          // Chart X is rebuilt from differences in curve X, so the window starts at 0. When the
          // mapping wraps to a lower index, kXRange is added so X keeps increasing across the
          // seam. With curve X 7.5 at index 23 and 0.2 at index 0, the step is 0.2 - 7.5 + 8 =
          // 0.7.
          for (int i = 1; i < kChartPointCount; ++i)
          {
            double offsetX = ProfileCurve[m_chartMapping[i]].X - ProfileCurve[m_chartMapping[i - 1]].X;
            if (m_chartMapping[i] < m_chartMapping[i - 1])
            {
              offsetX += kXRange;
            }
            m_chartPoints[i] = new Point(m_chartPoints[i - 1].X + offsetX, ProfileCurve[m_chartMapping[i]].Y);
          }
        }
        finally
        {
          m_allowUpdateFromDataPoint = true;
        }
      }
      else
      {
        for (int i = 0; i < kChartPointCount; ++i)
        {
          m_chartPoints[i] = kPointZero;
        }
      }
      UpdateBindingExpression(BindingOperations.GetBindingExpressionBase(txtDP0, TextBox.TextProperty));
      UpdateBindingExpression(BindingOperations.GetBindingExpressionBase(txtDP1, TextBox.TextProperty));
      UpdateBindingExpression(BindingOperations.GetBindingExpressionBase(txtDP2, TextBox.TextProperty));
    }

    /// <summary>
    /// Runs after InitializeComponent has built chartArea, so the lookup can find xformConverter.
    /// FindResource throws if the resource is missing.
    /// </summary>
    protected override void OnInitialized(EventArgs e)
    {
      base.OnInitialized(e);
      m_coordConverter = (IValueConverter)this.chartArea.FindResource("xformConverter");
    }

    /// <summary>
    /// Translate shifts the input minimum to 0, and scale is the negative reciprocal of the range:
    /// input 0..10 gives translate 0 and scale -0.1. An empty range skips the scale, leaving its
    /// previous value and avoiding a division by zero.
    /// </summary>
    protected override void OnValueConverterParamChanged()
    {
      base.OnValueConverterParamChanged();
      SetValue(ProfileCurveTranslatePropertyKey, -ValueConverter.InputMinimum);
      if (ValueConverter.InputMaximum != ValueConverter.InputMinimum)
      {
        SetValue(ProfileCurveScalePropertyKey, -1.0 / (ValueConverter.InputMaximum - ValueConverter.InputMinimum));
      }
    }

    /// <summary>
    /// Forwards to the instance handler, passing null for any value that is not a point list.
    /// </summary>
    private static void OnProfileCurveBindingChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
    {
      ((MarkupCurveControl)o).OnProfileChanged(e.OldValue as IList<Point>, e.NewValue as IList<Point>);
    }

    /// <summary>
    /// Coerces rather than rejects: anything other than a list of exactly kCurvePointCount points
    /// becomes null, so the control treats it as having no data.
    /// </summary>
    private static object ValidateProfileCurveValue(DependencyObject e, object baseValue)
    {
      IList<Point> newVal = baseValue as IList<Point>;
      if (newVal == null)
        return null;
      if (newVal.Count != kCurvePointCount)
        return null;
      return newVal;
    }

    /// <summary>
    /// The count check guards the indexing up to 24 in case the bound list has since grown or
    /// shrunk.
    /// </summary>
    private void OnCurveChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      if (HasData && ProfileCurve.Count == kCurvePointCount)
      {
        UpdateBinding();
      }
    }

    /// <summary>
    /// Applies a typed value as an offset to the markup's node and both its handles, so the curve
    /// around it moves as a unit. For example, node Y 4 and a new value of 5 shift indices i-1, i
    /// and i+1 by 1.
    /// </summary>
    private void OnDataPointValueChanged(object sender, EventArgs args)
    {
      if (!HasData || !m_allowUpdateFromDataPoint)
        return;
      MarkupDataPoint dataPoint = (MarkupDataPoint)sender;
      int index = kProfileCvMap[dataPoint.MarkupID];
      double dY = dataPoint.Value - ProfileCurve[index].Y;
      // F2 is handled as the seam: indices 0 and 24 move together with their neighbours 1 and 23,
      // instead of using the general i-1..i+1 range.
      if (dataPoint.MarkupID == kMarkupF2)
      {
        OffsetCurvePoint(0, dY);
        OffsetCurvePoint(1, dY);
        OffsetCurvePoint(23, dY);
        OffsetCurvePoint(24, dY);
        return;
      }
      OffsetCurvePoint(index - 1, dY);
      OffsetCurvePoint(index, dY);
      OffsetCurvePoint(index + 1, dY);
    }

    /// <summary>
    /// Capturing the mouse keeps move and up events coming to this CurveCV even when the pointer
    /// leaves it during a drag.
    /// </summary>
    private void CurveCV_MouseDown(object sender, MouseButtonEventArgs e)
    {
      CurveCV cv = sender as CurveCV;
      if (cv == null)
        return;
      Mouse.Capture(cv);
    }

    private void CurveCV_MouseMove(object sender, MouseEventArgs e)
    {
      // Only the captured CurveCV, with the left button held, is dragged.
      if (sender != Mouse.Captured || e.LeftButton != MouseButtonState.Pressed)
        return;
      CurveCV cv = sender as CurveCV;
      if (cv == null)
        return;
      Point pt = e.GetPosition(this.chartArea);
      object converted = m_coordConverter.ConvertBack(pt, typeof(Point), null, null);
      if (converted is Point)
      {
        Point cvPt = (Point)converted;
        // Node drag: the node moves by the vertical difference only, and curve index 0 also moves
        // 24. Unless Ctrl is held, both adjacent handles move by the same amount.
        if (cv.Kind == CurveCVKind.Node)
        {
          double offsetY = cvPt.Y - ProfileCurve[m_chartMapping[cv.PointID]].Y;
          OffsetCurvePoint(m_chartMapping[cv.PointID], offsetY);
          if (m_chartMapping[cv.PointID] == 0)
          {
            OffsetCurvePoint(kCurvePointCount - 1, offsetY);
          }
          if (!Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
          {
            OffsetCurvePoint(m_chartMapping[cv.PointID - 1], offsetY);
            OffsetCurvePoint(m_chartMapping[cv.PointID + 1], offsetY);
          }
        }
        else
        {
          // Handle drag: X is clamped to the CurveCV's limits in chart coordinates, then turned
          // into a curve X by adding the X of the window's first curve point. A handle past the
          // seam, with a lower curve index than the start, has kXRange taken back off.
          cvPt.X = cvPt.X.Clamp(cv.MinimumX, cv.MaximumX);
          cvPt.X = cvPt.X + ProfileCurve[m_chartMapping[0]].X;

          if (m_chartMapping[cv.PointID] < m_chartMapping[0])
          {
            cvPt.X -= kXRange;
          }
          cvPt.Y = cvPt.Y.Clamp(ValueConverter.InputMinimum, ValueConverter.InputMaximum);
          ProfileCurve[m_chartMapping[cv.PointID]] = cvPt;
          // Without Ctrl, the opposite handle is reflected through the node (2 × node − handle),
          // keeping the two handles in line.
          if (!Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
          {
            Point mirrored;
            int pairIndex;
            // Left handle: the node is one chart point later and the opposite handle two later. If
            // that node is curve index 0, the dragged handle sits near kXRange, so kXRange is
            // removed before reflecting.
            if (cv.IsLeftHandle)
            {
              pairIndex = cv.PointID + 1;
              if (m_chartMapping[pairIndex] == 0)
              {
                cvPt.X -= kXRange;
              }
              Point tmp = ProfileCurve[m_chartMapping[pairIndex]];
              mirrored = tmp - (cvPt - tmp);
              pairIndex += 1;
            }
            else
            {
              // Right handle: the node is one chart point earlier. For node index 0 the mirror
              // lands at index 23 on the far side of the seam, so kXRange is added: node X 0 and
              // handle X 0.5 give 7.5.
              pairIndex = cv.PointID - 1;
              Point tmp = ProfileCurve[m_chartMapping[pairIndex]];
              mirrored = tmp - (cvPt - tmp);

              if (m_chartMapping[pairIndex] == 0)
              {
                mirrored.X += kXRange;
              }
              pairIndex -= 1;
            }
            mirrored.Y = mirrored.Y.Clamp(ValueConverter.InputMinimum, ValueConverter.InputMaximum);
            ProfileCurve[m_chartMapping[pairIndex]] = mirrored;
          }
        }
      }
    }

    /// <summary>
    /// Releases capture only if this CurveCV holds it.
    /// </summary>
    private void CurveCV_MouseUp(object sender, MouseButtonEventArgs e)
    {
      if (Mouse.Captured == sender)
      {
        Mouse.Capture(null);
      }
    }

    /// <summary>
    /// Double-clicking a node lays its handles flat: each takes the node's Y and sits
    /// kResetHandleOffset to either side. For curve index 0 the left handle is index 23, past the
    /// seam, so it goes to node X + 8 − 0.33; node X 0 gives 7.67 and 0.33.
    /// </summary>
    private void CurveCV_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      CurveCV cv = sender as CurveCV;
      if (cv == null || cv.Kind != CurveCVKind.Node)
        return;

      int mappedIndex = m_chartMapping[cv.PointID];

      Vector xformOffset;
      if (mappedIndex == 0)
      {
        xformOffset = kWrapOffset - kResetHandleOffset;
      }
      else
      {
        xformOffset = new Vector(-kResetHandleOffset.X, -kResetHandleOffset.Y);
      }
      Point newCurvePoint = ProfileCurve[mappedIndex];
      ProfileCurve[m_chartMapping[cv.PointID - 1]] = newCurvePoint + xformOffset;
      ProfileCurve[m_chartMapping[cv.PointID + 1]] = newCurvePoint + kResetHandleOffset;
    }
  }
}
