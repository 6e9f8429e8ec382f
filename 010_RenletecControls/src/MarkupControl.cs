/*
 * Provides a base WPF UserControl for derived controls. It holds brushes, opacities and editor
 * settings as dependency properties, plus one range converter and one validation proxy that every
 * editor binding it creates shares. Setting Minimum or Maximum writes the converter's output
 * bounds, and setting ProfileMinimum or ProfileMaximum writes its input bounds. Each of those four
 * changes then calls OnValueConverterParamChanged, which copies Minimum and Maximum into the range
 * validation rule. Derived classes bind their editors through SetupBindingForControl and override
 * the brush hooks to react to brush changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Renletec.Common.Utility;
using Renletec.Common.Utility.Windows.Converters;
using Renletec.Common.Utility.Windows.Validation;
using Renletec.Controls.Utility;

// Heel - Attention - Toe
#region Bio-mechanical Gait Phases

namespace Renletec.Controls
{
	/// <summary>
	/// Only derived classes can create instances, because the constructor is protected.
	/// </summary>
	public class MarkupControl : UserControl
	{
		protected MarkupControl()
		{
			// With the default format, a converted value of 12.34 shows as "12.3" in a string
			// target such as TextBox.Text.
			this.StringFormat  = @"{0:F1}";
			// Field initializers have already run at this point, so both objects exist.
			// Registering the range rule with the proxy means every binding set up with
			// bindValidationRules gets the range check. It also gets any rules that callers add
			// through ValidationRules.
			m_validationProxy .ValidationRules.Add(m_rangeValidation);
		}

		/// <summary>
		/// This is a plain CLR property, not a dependency property, so it cannot be bound or
		/// styled. SetupBindingForControl copies it into each binding it builds.
		/// </summary>
		public string StringFormat
		{
			get;
			set;
		}

		/// <summary>
		/// Passes straight through to the range validation rule, so setting it changes the message
		/// of the rule that every validating binding on this control shares.
		/// </summary>
		public string RangeValidationErrorMessage
		{
			get
			{
				return m_rangeValidation.ErrorMessage;
			}
			set
			{
				m_rangeValidation.ErrorMessage = value;
			}
		}

		#region Dependency Properties

		public Brush HeelBrush
		{
			get
			{
				return (Brush)GetValue(HeelBrushProperty);
			}
			set
			{
				SetValue(HeelBrushProperty, value);
			}
		}
		/// <summary>
		/// Defaults to null. Inherits lets elements inside this control, including nested
		/// MarkupControls, pick up the value. AffectsRender makes WPF redraw when the value
		/// changes. The callback forwards the old and new brushes to OnHeelBrushChanged.
		/// </summary>
		public static readonly DependencyProperty HeelBrushProperty =
							  DependencyProperty.Register(
									 "HeelBrush",
									 typeof(Brush),
									 typeof(MarkupControl),
									 new FrameworkPropertyMetadata(
										null,
										FrameworkPropertyMetadataOptions.AffectsRender |
										FrameworkPropertyMetadataOptions.Inherits
										,
										(DependencyObject _do, DependencyPropertyChangedEventArgs eArgs) =>
										{
											var markupControl = _do as MarkupControl;
											// Both values pass through "as Brush", so a cleared
											// value reaches the hook as null.
											markupControl.OnHeelBrushChanged(
												eArgs.OldValue as Brush,
												eArgs.NewValue as Brush);
										}
										)
							  );

		public Brush MiddleBrush
		{
			get
			{
				return (Brush)GetValue(MiddleBrushProperty);
			}
			set
			{
				SetValue(MiddleBrushProperty, value);
			}
		}
		/// <summary>
		/// Registered like HeelBrush: null default, inherited, affects render, and reported through
		/// OnMiddleBrushChanged.
		/// </summary>
		public static readonly DependencyProperty MiddleBrushProperty =
							  DependencyProperty.Register(
									"MiddleBrush",
									typeof(Brush),
									typeof(MarkupControl),
									new FrameworkPropertyMetadata(
									null,
									FrameworkPropertyMetadataOptions.AffectsRender |
									FrameworkPropertyMetadataOptions.Inherits
									,
									   (DependencyObject _do, DependencyPropertyChangedEventArgs eArgs) =>
										{
											var markupControl = _do as MarkupControl;
											markupControl.OnMiddleBrushChanged(
												eArgs.OldValue as Brush,
												eArgs.NewValue as Brush);
										}
									)
							  );

		public Brush ToeBrush
		{
			get
			{
				return (Brush)GetValue(ToeBrushProperty);
			}
			set
			{
				SetValue(ToeBrushProperty, value);
			}
		}
		/// <summary>
		/// Registered like HeelBrush, with changes reported through OnToeBrushChanged.
		/// </summary>
		public static readonly DependencyProperty ToeBrushProperty =
							  DependencyProperty.Register(
									"ToeBrush",
									typeof(Brush),
									typeof(MarkupControl),
									new FrameworkPropertyMetadata(
									null,
									FrameworkPropertyMetadataOptions.AffectsRender |
									FrameworkPropertyMetadataOptions.Inherits
									,
										(DependencyObject _do, DependencyPropertyChangedEventArgs eArgs) =>
										{
											var markupControl = _do as MarkupControl;
											markupControl.OnToeBrushChanged(
												eArgs.OldValue as Brush,
												eArgs.NewValue as Brush);
										}
									)
							  );

		public double BackgroundOpacity
		{
			get
			{
				return (double)GetValue(BackgroundOpacityProperty);
			}
			set
			{
				SetValue(BackgroundOpacityProperty, value);
			}
		}
		/// <summary>
		/// Defaults to 0.1, while the header and footer opacities default to 0.4. None of the three
		/// has a change callback, so derived classes only see them through bindings or by reading
		/// the property.
		/// </summary>
		public static readonly DependencyProperty BackgroundOpacityProperty =
							  DependencyProperty.Register(
									 "BackgroundOpacity",
									 typeof(double),
									 typeof(MarkupControl),
									 new FrameworkPropertyMetadata(
										 0.1,
										 FrameworkPropertyMetadataOptions.AffectsRender 
										 |
										 FrameworkPropertyMetadataOptions.Inherits
									 )
							  );

		public double HeaderOpacity
		{
			get
			{
				return (double)GetValue(HeaderOpacityProperty);
			}
			set
			{
				SetValue(HeaderOpacityProperty, value);
			}
		}
		public static readonly DependencyProperty HeaderOpacityProperty =
							  DependencyProperty.Register(
									 "HeaderOpacity",
									 typeof(double),
									 typeof(MarkupControl),
									 new FrameworkPropertyMetadata(
										 0.4,
										 FrameworkPropertyMetadataOptions.AffectsRender
										 | 
										 FrameworkPropertyMetadataOptions.Inherits
									 )
							  );

		public double FooterOpacity
		{
			get
			{
				return (double)GetValue(FooterOpacityProperty);
			}
			set
			{
				SetValue(FooterOpacityProperty, value);
			}
		}
		public static readonly DependencyProperty FooterOpacityProperty =
							  DependencyProperty.Register(
									 "FooterOpacity",
									 typeof(double),
									 typeof(MarkupControl),
									 new FrameworkPropertyMetadata(
										 0.4,
										 FrameworkPropertyMetadataOptions.AffectsRender
										 |
										 FrameworkPropertyMetadataOptions.Inherits
									 )
							  );

		public bool TextEditorsReadOnly
		{
			get
			{
				return (bool)GetValue(TextEditorsReadOnlyProperty);
			}
			set
			{
				SetValue(TextEditorsReadOnlyProperty, value);
			}
		}
		/// <summary>
		/// Inheritable flag with a false default. Nothing in this class reads it, so it only takes
		/// effect where derived templates or bindings use it.
		/// </summary>
		public static readonly DependencyProperty TextEditorsReadOnlyProperty =
							  DependencyProperty.Register(
									 "TextEditorsReadOnly",
									 typeof(bool),
									 typeof(MarkupControl),
									 new FrameworkPropertyMetadata(
									 	false,
										 FrameworkPropertyMetadataOptions.AffectsRender
										 |
										 FrameworkPropertyMetadataOptions.Inherits
									 )
							  );

		public Visibility TextEditorsVisibility
		{
			get
			{
				return (Visibility)GetValue(TextEditorsVisibilityProperty);
			}
			set
			{
				SetValue(TextEditorsVisibilityProperty, value);
			}
		}
		/// <summary>
		/// When the value changes, WPF measures and arranges the parent again rather than only
		/// redrawing, because hiding or showing editors can change the layout size.
		/// </summary>
		public static readonly DependencyProperty TextEditorsVisibilityProperty =
							  DependencyProperty.Register(
									"TextEditorsVisibility",
									typeof(Visibility),
									typeof(MarkupControl),
									new FrameworkPropertyMetadata(
									   Visibility.Visible,
									   FrameworkPropertyMetadataOptions.AffectsParentMeasure
									   |
									   FrameworkPropertyMetadataOptions.AffectsParentArrange
									   |
									   FrameworkPropertyMetadataOptions.Inherits
									)
							  );

		public Style TextBoxStyle
		{
			get
			{
				return (Style)GetValue(TextBoxStyleProperty);
			}
			set
			{
				SetValue(TextBoxStyleProperty, value);
			}
		}
		/// <summary>
		/// Uses plain UI metadata, so unlike the properties above this style is not inherited and
		/// has no change callback.
		/// </summary>
		public static readonly DependencyProperty TextBoxStyleProperty =
							  DependencyProperty.Register(
									 "TextBoxStyle",
									 typeof(Style),
									 typeof(MarkupControl),
									 new UIPropertyMetadata(null)
							  );

		/// <summary>
		/// Lower bound of the converter's output range. It is also the lower bound the range
		/// validation rule checks once OnValueConverterParamChanged has run.
		/// </summary>
		public double Minimum
		{
			get { return (double)GetValue(MinimumProperty); }
			set { SetValue(MinimumProperty, value); }
		}

		public double Maximum
		{
			get { return (double)GetValue(MaximumProperty); }
			set { SetValue(MaximumProperty, value); }
		}

		public double SmallChange
		{
			get { return (double)GetValue(SmallChangeProperty); }
			set { SetValue(SmallChangeProperty, value); }
		}

		public double LargeChange
		{
			get { return (double)GetValue(LargeChangeProperty); }
			set { SetValue(LargeChangeProperty, value); }
		}

		/// <summary>
		/// Lower bound of the converter's input range. Changing it also re-runs
		/// OnValueConverterParamChanged, even though the validation bounds come only from Minimum
		/// and Maximum.
		/// </summary>
		public double ProfileMinimum
		{
			get { return (double)GetValue(ProfileMinimumProperty); }
			set { SetValue(ProfileMinimumProperty, value); }
		}

		public double ProfileMaximum
		{
			get { return (double)GetValue(ProfileMaximumProperty); }
			set { SetValue(ProfileMaximumProperty, value); }
		}


		// Using a DependencyProperty as the backing store for Minimum.  This enables animation, styling, binding, etc...
		public static readonly DependencyProperty MinimumProperty =
			DependencyProperty.Register("Minimum", typeof(double), typeof(MarkupControl),
										new PropertyMetadata(0.0,
															(DependencyObject o, DependencyPropertyChangedEventArgs e) =>
															{
																var markup = o as MarkupControl;
																// The converter is changed in place, so bindings
																// that already use it keep their current target
																// values until something updates them, for example
																// UpdateBindingExpression.
																markup.m_converter.OutputMinimum = (double)e.NewValue;
																markup.OnValueConverterParamChanged();
															}
															)
										);

		// Using a DependencyProperty as the backing store for Maximum.  This enables animation, styling, binding, etc...
		public static readonly DependencyProperty MaximumProperty =
			DependencyProperty.Register("Maximum", typeof(double), typeof(MarkupControl),
										new PropertyMetadata(1.0, 
															(DependencyObject o, DependencyPropertyChangedEventArgs e) =>
															{
																var markup = o as MarkupControl;
																markup.m_converter.OutputMaximum = (double)e.NewValue;
																markup.OnValueConverterParamChanged();
															}
															)
										);

		// Using a DependencyProperty as the backing store for ProfileMinimum.  This enables animation, styling, binding, etc...
		public static readonly DependencyProperty ProfileMinimumProperty =
			DependencyProperty.Register("ProfileMinimum", typeof(double), typeof(MarkupControl),
										new PropertyMetadata(0.0,
															(DependencyObject o, DependencyPropertyChangedEventArgs e) =>
															{
																var markup = o as MarkupControl;
																markup.m_converter.InputMinimum = (double)e.NewValue;
																markup.OnValueConverterParamChanged();
															}
															)
										);

		// Using a DependencyProperty as the backing store for ProfileMaximum.  This enables animation, styling, binding, etc...
		public static readonly DependencyProperty ProfileMaximumProperty =
			DependencyProperty.Register("ProfileMaximum", typeof(double), typeof(MarkupControl),
										new PropertyMetadata(1.0,
															(DependencyObject o, DependencyPropertyChangedEventArgs e) =>
															{
																var markup = o as MarkupControl;
																markup.m_converter.InputMaximum = (double)e.NewValue;
																markup.OnValueConverterParamChanged();
															}
															)
										);

		// Using a DependencyProperty as the backing store for SmallChange.  This enables animation, styling, binding, etc...
		public static readonly DependencyProperty SmallChangeProperty =
			DependencyProperty.Register("SmallChange", typeof(double), typeof(MarkupControl),
										new PropertyMetadata(0.01));

		// Using a DependencyProperty as the backing store for LargeChange.  This enables animation, styling, binding, etc...
		public static readonly DependencyProperty LargeChangeProperty =
			DependencyProperty.Register("LargeChange", typeof(double), typeof(MarkupControl),
										new PropertyMetadata(0.1));

		#endregion // Dependency Properties

		/// <summary>
		/// Gives derived classes the same converter instance their bindings use, so they can
		/// convert values the same way outside a binding.
		/// </summary>
		protected DoubleRangeConverter ValueConverter
		{
			get { return m_converter; }
		}

		/// <summary>
		/// Rules added here go into the proxy's own collection. The range rule is not in this
		/// collection; the constructor registers it with the proxy separately.
		/// </summary>
		public System.Collections.ObjectModel.Collection<ValidationRule> ValidationRules
		{
			get { return m_validationProxy.ValidationRules; }
		}

		/// <summary>
		/// The empty base body does nothing. Nothing in this class calls it, so overrides run only
		/// when derived code calls them.
		/// </summary>
		protected virtual void UpdateBinding()
		{
		}

		protected static void UpdateBindingExpression(BindingExpressionBase bindingExpression)
		{
			// A null expression is ignored, so callers can pass the result of a lookup for a
			// binding that may not exist.
			if ( bindingExpression != null )
			{
				// Reads the source value again and runs it through the converter, so the target
				// reflects the converter's current bounds.
				bindingExpression.UpdateTarget();
			}
		}

		/// <summary>
		/// The binding is TwoWay, so the editor shows converted source values and pushes edits back
		/// to the source. StringFormat is read when the binding is built, so later changes to
		/// it only affect editors bound after the change.
		/// </summary>
		protected void SetupBindingForControl(DependencyObject	target, 
											  DependencyProperty dp, 
											  string			 bindingPath,
											  bool				 bindValidationRules,
											  UpdateSourceTrigger sourceTrigger)
		{
			// No Source is set, so the path resolves against the target's DataContext.
			var binding = new Binding(bindingPath);
			binding.Mode				  = BindingMode.TwoWay;
			binding.Converter			  = m_converter;
			binding.StringFormat		  = StringFormat;
			binding.UpdateSourceTrigger   = sourceTrigger;
			if ( bindValidationRules )
			{
				// The same proxy instance is added to every validating binding this method creates
				// on the control.
				binding.ValidationRules.Add(m_validationProxy);
			}

			// Any binding already on that property of the target is replaced.
			BindingOperations.SetBinding(target, dp, binding);
		}

		/// <summary>
		/// The base hooks are empty; they run from the property callbacks after the new value is
		/// stored.
		/// </summary>
		protected virtual void OnHeelBrushChanged(Brush oldBrush, Brush newBrush)
		{
		}

		protected virtual void OnMiddleBrushChanged(Brush oldBrush, Brush newBrush)
		{
		}

		protected virtual void OnToeBrushChanged(Brush oldBrush, Brush newBrush)
		{
		}

		/// <summary>
		/// Called from all four range callbacks after the converter has been updated. An override
		/// that skips the base call leaves the validation bounds unchanged.
		/// </summary>
		protected virtual void OnValueConverterParamChanged()
		{
			m_rangeValidation.MinimumValue = Minimum;
			m_rangeValidation.MaximumValue = Maximum;
		}

		/// <summary>
		/// The eight index constants run from 0 to 7, and kMarkupMax equals their count, so it can
		/// size an array indexed by them.
		/// </summary>
		protected const int kMarkupF2 = 0;
		protected const int kMarkupH2 = 1;
		protected const int kMarkupAC = 2;
		protected const int kMarkupT2 = 3;
		protected const int kMarkupF1 = 4;
		protected const int kMarkupT1 = 5;
		protected const int kMarkupLC = 6;
		protected const int kMarkupH1 = 7;
		protected const int kMarkupMax = 8;

		/// <summary>
		/// The initial bounds match the dependency property defaults of 0 and 1, so converter and
		/// properties agree before any change callback has run.
		/// </summary>
		private readonly DoubleRangeConverter		 m_converter		   = 
			new DoubleRangeConverter()
			{
				InputMinimum			= 0.0,
				InputMaximum			= 1.0,
				OutputMinimum			= 0.0,
				OutputMaximum			= 1.0
			};
		private readonly ValidationRuleProxy		 m_validationProxy	   = new ValidationRuleProxy();
		/// <summary>
		/// Its bounds are copied only in OnValueConverterParamChanged, so until one of the four
		/// range properties changes, the rule keeps its own initial range.
		/// </summary>
		private readonly DoubleRangeValidationRule m_rangeValidation	   = 
								 new DoubleRangeValidationRule();
	}
}
#endregion Bio-mechanical Gait Phases
