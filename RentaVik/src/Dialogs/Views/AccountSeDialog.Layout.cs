/*
 * Builds the dialog's controls in code and binds them to the binding context.
 */
using RentaVik.Converters;
using RentaVik.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RentaVik.Dialogs.Views
{
	[XamlFilePath("Dialogs\\Views\\AccountSeDialog.xaml")]
	public partial class AccountSeDialog : Frame
	{
		/// <summary>
		/// Controls bind IsVisible to IsCPW, some directly and some through booleanConverter.
		/// </summary>
		private void InitializeComponent()
		{
			BooleanConverter booleanConverter = new BooleanConverter();
			ResourceDictionary resources = new ResourceDictionary
			{
				{
					"booleanConverter",
					booleanConverter
				}
			};
			this.Resources = resources;
			this.SetDynamicResource(VisualElement.BackgroundColorProperty, "WhiteDefault");
			this.BorderColor = Color.Black;
			this.CornerRadius = (float)new OnIdiom<float>
			{
				Default = 10f,
				Tablet = 20f
			};
			this.Padding = (Thickness)new OnIdiom<Thickness>
			{
				Default = new Thickness(20.0),
				Tablet = new Thickness(40.0)
			};
			this.WidthRequest = (double)new OnIdiom<double>
			{
				Default = 300.0,
				Tablet = 600.0
			};

			StackLayout stackLayout = new StackLayout();

			Label label = new Label
			{
				Text = AppResources.Email,
				VerticalOptions = LayoutOptions.Center,
				FontSize = (double)new OnIdiom<double>
				{
					Default = 12.0,
					Tablet = 24.0
				},
				Margin = (Thickness)new OnIdiom<Thickness>
				{
					Default = new Thickness(20.0, 10.0, 0.0, 0.0),
					Tablet = new Thickness(40.0, 20.0, 0.0, 0.0)
				}
			};
			label.SetDynamicResource(Label.TextColorProperty, "BlackDefault");
			label.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsCPW", converter: booleanConverter));
			stackLayout.Children.Add(label);

			Grid grid = new Grid
			{
				Margin = (Thickness)new OnIdiom<Thickness>
				{
					Default = new Thickness(15.0, 0.0, 20.0, 0.0),
					Tablet = new Thickness(35.0, 0.0, 40.0, 0.0)
				}
			};
			grid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsCPW", converter: booleanConverter));
			grid.ColumnDefinitions.Add(new ColumnDefinition
			{
				Width = GridLength.Star
			});
			grid.ColumnDefinitions.Add(new ColumnDefinition
			{
				Width = GridLength.Auto
			});
			Entry entry = new Entry
			{
				Placeholder = "sample@email.com",
				PlaceholderColor = Color.Gray,
				Keyboard = Keyboard.Email,
				FontSize = (double)new OnIdiom<double>
				{
					Default = 12.0,
					Tablet = 24.0
				},
				BackgroundColor = (Color)new OnPlatform<Color>
				{
					Android = Color.White,
					iOS = Color.LightGray
				}
			};
			entry.SetBinding(Entry.TextProperty, "ChangeEmailModel.Email");
			entry.SetDynamicResource(Entry.TextColorProperty, "BlackDefault");
			grid.Children.Add(entry);
			Button button = new Button
			{
				Text = AppResources.VertifyCodeSend,
				FontSize = (double)new OnIdiom<double>
				{
					Default = 12.0,
					Tablet = 24.0
				}
			};
			Grid.SetColumn(button, 1);
			button.SetBinding(Button.CommandProperty, "SendVertifyCMD");
			grid.Children.Add(button);
			stackLayout.Children.Add(grid);

			Label label2 = new Label
			{
				Text = AppResources.VertifyCode,
				FontSize = (double)new OnIdiom<double>
				{
					Default = 12.0,
					Tablet = 24.0
				},
				Margin = (Thickness)new OnIdiom<Thickness>
				{
					Default = new Thickness(20.0, 10.0, 0.0, 0.0),
					Tablet = new Thickness(40.0, 20.0, 0.0, 0.0)
				}
			};
			label2.SetDynamicResource(Label.TextColorProperty, "BlackDefault");
			label2.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsCPW", converter: booleanConverter));
			stackLayout.Children.Add(label2);

			Entry entry2 = new Entry
			{
				Placeholder = AppResources.VertifyCodePlaceHolder,
				PlaceholderColor = Color.Gray,
				Keyboard = Keyboard.Numeric,
				FontSize = (double)new OnIdiom<double>
				{
					Default = 12.0,
					Tablet = 24.0
				},
				Margin = (Thickness)new OnIdiom<Thickness>
				{
					Default = new Thickness(15.0, 0.0, 20.0, 0.0),
					Tablet = new Thickness(35.0, 0.0, 40.0, 0.0)
				},
				BackgroundColor = (Color)new OnPlatform<Color>
				{
					Android = Color.White,
					iOS = Color.LightGray
				}
			};
			entry2.SetBinding(Entry.TextProperty, "ChangeEmailModel.VerifyCode");
			entry2.SetDynamicResource(Entry.TextColorProperty, "BlackDefault");
			entry2.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsCPW", converter: booleanConverter));
			stackLayout.Children.Add(entry2);

			Label label3 = new Label
			{
				Text = AppResources.PasswordOld,
				FontSize = (double)new OnIdiom<double>
				{
					Default = 12.0,
					Tablet = 24.0
				},
				Margin = (Thickness)new OnIdiom<Thickness>
				{
					Default = new Thickness(20.0, 10.0, 0.0, 0.0),
					Tablet = new Thickness(40.0, 20.0, 0.0, 0.0)
				}
			};
			label3.SetDynamicResource(Label.TextColorProperty, "BlackDefault");
			label3.SetBinding(VisualElement.IsVisibleProperty, "IsCPW");
			stackLayout.Children.Add(label3);

			Entry entry3 = new Entry
			{
				Placeholder = AppResources.PasswordOldPlaceHolder,
				PlaceholderColor = Color.Gray,
				IsPassword = true,
				FontSize = (double)new OnIdiom<double>
				{
					Default = 12.0,
					Tablet = 24.0
				},
				Margin = (Thickness)new OnIdiom<Thickness>
				{
					Default = new Thickness(15.0, 0.0, 20.0, 0.0),
					Tablet = new Thickness(35.0, 0.0, 40.0, 0.0)
				},
				BackgroundColor = (Color)new OnPlatform<Color>
				{
					Android = Color.White,
					iOS = Color.LightGray
				}
			};
			entry3.SetBinding(Entry.TextProperty, "ChangePasswordModel.OldPassword");
			entry3.SetDynamicResource(Entry.TextColorProperty, "BlackDefault");
			entry3.SetBinding(VisualElement.IsVisibleProperty, "IsCPW");
			stackLayout.Children.Add(entry3);

			Label label4 = new Label
			{
				Text = AppResources.PasswordNew,
				FontSize = (double)new OnIdiom<double>
				{
					Default = 12.0,
					Tablet = 24.0
				},
				Margin = (Thickness)new OnIdiom<Thickness>
				{
					Default = new Thickness(20.0, 10.0, 0.0, 0.0),
					Tablet = new Thickness(40.0, 20.0, 0.0, 0.0)
				}
			};
			label4.SetDynamicResource(Label.TextColorProperty, "BlackDefault");
			label4.SetBinding(VisualElement.IsVisibleProperty, "IsCPW");
			stackLayout.Children.Add(label4);

			Entry entry4 = new Entry
			{
				Placeholder = AppResources.PasswordNewPlaceHolder,
				PlaceholderColor = Color.Gray,
				IsPassword = true,
				FontSize = (double)new OnIdiom<double>
				{
					Default = 12.0,
					Tablet = 24.0
				},
				Margin = (Thickness)new OnIdiom<Thickness>
				{
					Default = new Thickness(15.0, 0.0, 20.0, 0.0),
					Tablet = new Thickness(35.0, 0.0, 40.0, 0.0)
				},
				BackgroundColor = (Color)new OnPlatform<Color>
				{
					Android = Color.White,
					iOS = Color.LightGray
				}
			};
			entry4.SetBinding(Entry.TextProperty, "ChangePasswordModel.Password");
			entry4.SetDynamicResource(Entry.TextColorProperty, "BlackDefault");
			entry4.SetBinding(VisualElement.IsVisibleProperty, "IsCPW");
			stackLayout.Children.Add(entry4);

			Label label5 = new Label
			{
				Text = AppResources.ConfirmPassword,
				FontSize = (double)new OnIdiom<double>
				{
					Default = 12.0,
					Tablet = 24.0
				},
				Margin = (Thickness)new OnIdiom<Thickness>
				{
					Default = new Thickness(20.0, 10.0, 0.0, 0.0),
					Tablet = new Thickness(40.0, 20.0, 0.0, 0.0)
				}
			};
			label5.SetDynamicResource(Label.TextColorProperty, "BlackDefault");
			label5.SetBinding(VisualElement.IsVisibleProperty, "IsCPW");
			stackLayout.Children.Add(label5);

			Entry entry5 = new Entry
			{
				Placeholder = AppResources.ConfirmPasswordPlaceHolder,
				PlaceholderColor = Color.Gray,
				IsPassword = true,
				FontSize = (double)new OnIdiom<double>
				{
					Default = 12.0,
					Tablet = 24.0
				},
				Margin = (Thickness)new OnIdiom<Thickness>
				{
					Default = new Thickness(15.0, 0.0, 20.0, 0.0),
					Tablet = new Thickness(35.0, 0.0, 40.0, 0.0)
				},
				BackgroundColor = (Color)new OnPlatform<Color>
				{
					Android = Color.White,
					iOS = Color.LightGray
				}
			};
			entry5.SetBinding(Entry.TextProperty, "ChangePasswordModel.ConfirmPassword");
			entry5.SetDynamicResource(Entry.TextColorProperty, "BlackDefault");
			entry5.SetBinding(VisualElement.IsVisibleProperty, "IsCPW");
			stackLayout.Children.Add(entry5);

			Button button2 = new Button
			{
				Text = AppResources.UpdateEmail,
				BackgroundColor = Color.CornflowerBlue,
				BorderWidth = 1.0,
				FontSize = (double)new OnIdiom<double>
				{
					Default = 12.0,
					Tablet = 24.0
				},
				CornerRadius = (int)new OnIdiom<int>
				{
					Default = 25,
					Tablet = 50
				},
				HeightRequest = (double)new OnIdiom<double>
				{
					Default = 40.0,
					Tablet = 80.0
				},
				Margin = (Thickness)new OnIdiom<Thickness>
				{
					Default = new Thickness(20.0, 10.0, 20.0, 0.0),
					Tablet = new Thickness(40.0, 20.0, 40.0, 0.0)
				}
			};
			button2.SetDynamicResource(Button.TextColorProperty, "WhiteDefault");
			button2.SetDynamicResource(Button.BorderColorProperty, "BlackDefault");
			button2.SetBinding(Button.CommandProperty, "ChangeEmailCMD");
			button2.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsCPW", converter: booleanConverter));
			stackLayout.Children.Add(button2);

			Button button3 = new Button
			{
				Text = AppResources.UpdatePassword,
				BackgroundColor = Color.CornflowerBlue,
				BorderWidth = 1.0,
				FontSize = (double)new OnIdiom<double>
				{
					Default = 12.0,
					Tablet = 24.0
				},
				CornerRadius = (int)new OnIdiom<int>
				{
					Default = 25,
					Tablet = 50
				},
				HeightRequest = (double)new OnIdiom<double>
				{
					Default = 40.0,
					Tablet = 80.0
				},
				Margin = (Thickness)new OnIdiom<Thickness>
				{
					Default = new Thickness(20.0, 10.0, 20.0, 0.0),
					Tablet = new Thickness(40.0, 20.0, 40.0, 0.0)
				}
			};
			button3.SetDynamicResource(Button.TextColorProperty, "WhiteDefault");
			button3.SetDynamicResource(Button.BorderColorProperty, "BlackDefault");
			button3.SetBinding(Button.CommandProperty, "ChangePasswordCMD");
			button3.SetBinding(VisualElement.IsVisibleProperty, "IsCPW");
			stackLayout.Children.Add(button3);

			Button button4 = new Button
			{
				Text = AppResources.CloseMenu,
				BackgroundColor = Color.CornflowerBlue,
				BorderWidth = 1.0,
				FontSize = (double)new OnIdiom<double>
				{
					Default = 12.0,
					Tablet = 24.0
				},
				CornerRadius = (int)new OnIdiom<int>
				{
					Default = 25,
					Tablet = 50
				},
				HeightRequest = (double)new OnIdiom<double>
				{
					Default = 40.0,
					Tablet = 80.0
				},
				Margin = (Thickness)new OnIdiom<Thickness>
				{
					Default = new Thickness(20.0, 10.0, 20.0, 0.0),
					Tablet = new Thickness(40.0, 20.0, 40.0, 0.0)
				}
			};
			button4.SetDynamicResource(Button.TextColorProperty, "WhiteDefault");
			button4.SetDynamicResource(Button.BorderColorProperty, "BlackDefault");
			button4.SetBinding(Button.CommandProperty, "CloseCommand");
			button4.SetBinding(VisualElement.IsEnabledProperty, "Available");
			stackLayout.Children.Add(button4);

			this.Content = stackLayout;
		}
	}
}
