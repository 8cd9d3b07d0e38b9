using System;
using System.IO;
using System.Linq;
using DataAccess.AccessClasses;
using DataAccess.EntityModel;
using Xunit;

namespace DataAccess.Tests
{
    /// <summary>One new store for the whole class, in the folder the config's |DataDirectory| names.</summary>
    public class StoreFolder : IDisposable
    {
        public readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "DataAccess.Tests." + Guid.NewGuid().ToString("N"));

        public StoreFolder()
        {
            Directory.CreateDirectory(Path);
            AppDomain.CurrentDomain.SetData("DataDirectory", Path);
        }

        public void Dispose() => Directory.Delete(Path, true);
    }

    public class FormAccessTests : IClassFixture<StoreFolder>
    {
        private readonly StoreFolder store;

        public FormAccessTests(StoreFolder store) => this.store = store;

        private static Form NewForm(string name, params int?[] routeIndexes)
        {
            var form = new Form(true) { Name = name };
            form.Fields.Add(new Field { Name = "Total", X = 10, Y = 20, Width = 100, Height = 30, PageNumber = 1 });
            foreach (int? index in routeIndexes)
                form.Routes.Add(new Route { Name = "Drawer", Path = @"Cab\Drawer", RouteTypeId = 1, ActionTypeId = 2, Index = index });
            return form;
        }

        [Fact]
        public void TemplateFormIsSavedReadBackUpdatedAndDeleted()
        {
            int formId;
            using (var access = new FormAccess())
            {
                Form form = NewForm("Invoice", 1);
                form.Routes.Single().RouteFields.Add(new RouteField { Field = form.Fields.Single(), AttributeId = 7 });
                access.SaveForm(form);
                access.SaveTemplateImage(new TemplateImage { FormId = form.Id, Image = new byte[] { 1, 2, 3 }, ImageExtension = ".png", ImageName = "page1" });
                formId = form.Id;
            }
            Assert.True(File.Exists(Path.Combine(store.Path, "ZonalOcrDb.sdf")));

            using (var access = new FormAccess())
            {
                Form form = access.GetForm("Invoice");
                Field field = Assert.Single(form.Fields);
                Assert.Equal(new int?[] { 10, 20, 100, 30 }, new[] { field.X, field.Y, field.Width, field.Height });
                Assert.Equal((int)ArgusOCRFieldCharacterSet.AZaz09, field.CharacterSet);
                Assert.Equal(new byte[] { 1, 2, 3 }, Assert.Single(form.TemplateImages).Image);
                Route route = Assert.Single(form.Routes);
                Assert.Equal(@"Cab\Drawer", route.Path);
                Assert.Same(field, Assert.Single(route.RouteFields).Field);

                form.Name = "Invoice 2";
                field.Width = 120;
                access.UpdateForm(form);
            }

            using (var access = new FormAccess())
            {
                Form form = access.GetForm(formId);
                Assert.Equal("Invoice 2", form.Name);
                Assert.Equal(120, form.Fields.Single().Width);
                access.DeleteForm(form);
            }

            using (var access = new FormAccess())
            {
                Assert.Null(access.GetForm(formId));
                Assert.Empty(access.GetFields(formId));
                Assert.Equal(0, access.GetMaxFolderIndex(formId));
            }
        }

        [Fact]
        public void DiscardedEditsAreSeenAsChangesAndReloadRestoresTheStoredValues()
        {
            using (var access = new FormAccess())
            {
                Form form = NewForm("Receipt");
                access.SaveForm(form);
                Assert.False(access.IsFormChanged(form));

                form.Fields.Single().Name = "Sum";
                Assert.True(access.IsFormChanged(form));

                access.ReloadForm(form);
                Assert.Equal("Total", form.Fields.Single().Name);
                Assert.False(access.IsFormChanged(form));
                access.DeleteForm(form);
            }
        }

        [Fact]
        public void DiscardingADeletedRouteAndANewFieldKeepsTheStoredForm()
        {
            int formId;
            using (var access = new FormAccess())
            {
                Form form = NewForm("Delivery", 1);
                access.SaveForm(form);
                formId = form.Id;
                access.DeleteRoute(form.Routes.Single());
                access.InsertField(new Field { FormId = form.Id, Name = "Extra", PageNumber = 1 });

                access.ReloadForm(form);
                Assert.False(access.IsFormChanged(form));
                access.UpdateForm(form);
            }
            using (var access = new FormAccess())
            {
                Form form = access.GetForm(formId);
                Assert.Single(form.Routes);
                Assert.Equal("Total", form.Fields.Single().Name);
                access.DeleteForm(form);
            }
        }

        [Fact]
        public void MaxFolderIndexSkipsRoutesWithoutIndex()
        {
            using (var access = new FormAccess())
            {
                Form form = NewForm("Order", 3, null, 5);
                access.SaveForm(form);
                Assert.Equal(5, access.GetMaxFolderIndex(form.Id));
                access.DeleteForm(form);
            }
        }

        [Fact]
        public void ConfigurationIsFoundWhateverTheCaseOfItsName()
        {
            using (var access = new FormAccess())
            {
                access.InsertConfiguration(new Configuration { name = "OutputFolder", value = "/data/out" });
                Configuration configuration = access.getConfigurationByName("outputfolder");
                Assert.Equal("/data/out", configuration.value);
                access.DeleteConfiguration(configuration);
                Assert.Empty(access.getAllConfigurations());
            }
        }
    }
}
