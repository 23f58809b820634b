/*
 * User control that loads departments from a web API into DepartmentGrid and lets the user add,
 * edit and delete them. Each operation creates its own HttpClient and talks to
 * ApiConfig.Endpoints.GetDepartments: GET for the list, POST to add, PUT to update, and DELETE
 * with the ID appended. Every outcome is reported in a message box. After any successful change
 * the whole list is fetched again instead of patching the grid in place. Add and edit both go
 * through AddDepartmentWindow and read its NewDepartment once the dialog returns true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using AttendanceManagement.Wpf.Models;
using AttendanceManagement.Wpf.Config;

namespace AttendanceManagement.Wpf.Components
{
    public partial class Department : UserControl
    {
        public Department()
        {
            InitializeComponent();
            // LoadDepartments is async void, so the constructor returns before the data arrives;
            // the grid stays empty until the request completes, and failures surface only as
            // message boxes.
            LoadDepartments();
        }

        private async void LoadDepartments()
        {
            try
            {
                using var client = new HttpClient();
                var response = await client.GetAsync(ApiConfig.Endpoints.GetDepartments);
                // The body is read before the status check so that an error response's text can be
                // shown together with its status code.
                var json = await response.Content.ReadAsStringAsync();

                if (!response.IsSuccessStatusCode)
                {
                    MessageBox.Show($"API Error: {response.StatusCode}\n\n{json}",
                        "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Case-insensitive matching lets camelCase JSON such as "name" fill a Name
                // property; a body of literal null yields null, which leaves the grid as it was.
                var departments = JsonSerializer.Deserialize<List<Models.Department>>(
                    json,
                    new JsonSerializerOptions { PropertyNameCaseInsensitive = true });

                if (departments != null)
                {
                    // Sorting by Name and materialising with ToList gives the grid a fixed
                    // alphabetical snapshot, which each reload replaces as a whole.
                    DepartmentGrid.ItemsSource = departments.OrderBy(d => d.Name).ToList();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message,
                    "Exception", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private async void AddDepartment_Click(object sender, RoutedEventArgs e)
        {
            var addDepartmentWindow = new AddDepartmentWindow
            {
                Owner = Window.GetWindow(this)
            };

            // ShowDialog returns bool?, so only an explicit true proceeds; cancelling or closing
            // the dialog gives false or null, and nothing is sent.
            if (addDepartmentWindow.ShowDialog() == true)
            {
                var newDepartment = addDepartmentWindow.NewDepartment;

                try
                {
                    using var client = new HttpClient();
                    // Serialised with default options, so property names are sent exactly as
                    // declared on the model, unlike the case-insensitive read in LoadDepartments.
                    var json = JsonSerializer.Serialize(newDepartment);
                    var content = new StringContent(json, Encoding.UTF8, "application/json");

                    var response = await client.PostAsync(ApiConfig.Endpoints.GetDepartments, content);

                    if (response.IsSuccessStatusCode)
                    {
                        MessageBox.Show("Department added successfully!",
                            "Success", MessageBoxButton.OK, MessageBoxImage.Information);

                        // The reload is started but not awaited, so this handler finishes while
                        // the list is still being fetched.
                        LoadDepartments(); // refresh grid
                    }
                    else
                    {
                        var error = await response.Content.ReadAsStringAsync();
                        MessageBox.Show(
                            $"Failed to add Department.\nStatus: {response.StatusCode}\n{error}",
                            "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message,
                        "Exception", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        private async void DeleteDepartment_Click(object sender, RoutedEventArgs e)
        {
            // The department comes from the button's DataContext, so the handler acts only when
            // that context is a Models.Department, as it is for a button inside a bound row;
            // otherwise the click does nothing.
            if (sender is Button btn && btn.DataContext is Models.Department department)
            {
                var result = MessageBox.Show(
                    $"Are you sure you want to delete {department.Name}?",
                    "Confirm Delete",
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Warning);

                if (result == MessageBoxResult.Yes)
                {
                    try
                    {
                        using var client = new HttpClient();
                        // The ID is appended as a path segment, so for ID 5 the request goes to
                        // the endpoint followed by "/5".
                        var response = await client.DeleteAsync($"{ApiConfig.Endpoints.GetDepartments}/{department.ID}");

                        if (response.IsSuccessStatusCode)
                        {
                            MessageBox.Show("Department deleted successfully!",
                                "Success", MessageBoxButton.OK, MessageBoxImage.Information);

                            LoadDepartments(); // refresh grid
                        }
                        else
                        {
                            var error = await response.Content.ReadAsStringAsync();
                            MessageBox.Show($"Delete failed\nStatus: {response.StatusCode}\n{error}",
                                            "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message,
                                        "Exception", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
        }

        private async void EditDepartment_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button btn && btn.DataContext is Models.Department department)
            {
                // The existing department is passed in so the dialog can start from its values,
                // and its NewDepartment is read back afterwards as the update.
                var editWindow = new AddDepartmentWindow(department) // 👈 ส่ง department เข้าไปใน constructor
                {
                    Owner = Window.GetWindow(this)
                };

                if (editWindow.ShowDialog() == true)
                {
                    var updatedDepartment = editWindow.NewDepartment;

                    try
                    {
                        using var client = new HttpClient();
                        var json = JsonSerializer.Serialize(updatedDepartment);
                        var content = new StringContent(json, Encoding.UTF8, "application/json");
                        // The PUT goes to the collection endpoint with no ID in the URL, so the
                        // department to update is identified only by the serialised body.
                        var response = await client.PutAsync(ApiConfig.Endpoints.GetDepartments, content);

                        if (response.IsSuccessStatusCode)
                        {
                            MessageBox.Show("Department updated successfully!",
                                "Success", MessageBoxButton.OK, MessageBoxImage.Information);

                            LoadDepartments(); // refresh grid
                        }
                        else
                        {
                            var error = await response.Content.ReadAsStringAsync();
                            MessageBox.Show(
                                $"Failed to update employee.\nStatus: {response.StatusCode}\n{error}",
                                "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message,
                            "Exception", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
        }

        private void DepartmentGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
    }
}
