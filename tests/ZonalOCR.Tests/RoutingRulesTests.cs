using System.Collections.Generic;
using DataAccess.EntityModel;
using weldeRel.Data.Profiling;
using Xunit;
using ZonalOCR.Models;
using ZonalOCR.Validation;

namespace ZonalOCR.Tests
{
    /// <summary>
    /// The checks the routing validation rules run on a route's names and rename template.
    /// </summary>
    public class RoutingRulesTests
    {
        [Fact]
        public void RouteNameMustBeGivenAndSafeForWindows()
        {
            Assert.False(string.IsNullOrEmpty(WindowsNameValidator.CheckWindowsPath("")));
            Assert.False(string.IsNullOrEmpty(WindowsNameValidator.CheckWindowsPath("Invoices:2024")));
            Assert.True(string.IsNullOrEmpty(WindowsNameValidator.CheckWindowsPath("  Invoices %Date%  ")));
        }

        private static RouteView StoreRoute(string renameTemplate)
        {
            var form = new Form { Id = 1, Name = "Invoice" };
            form.Fields.Add(new Field { Id = 1, Name = "Date", Form = form });
            var route = new Route { Form = form, RouteTypeId = 3, RenameTemplate = renameTemplate };
            return new RouteView(route, new List<AldenoProfile>());
        }

        /// <summary>
        /// IsRenameTemplateCorrect is true when the template must be flagged (see its comment).
        /// </summary>
        [Theory]
        [InlineData("%Date%_scan", false)]
        [InlineData("%Dat%_scan", true)]
        [InlineData("100%_scan", true)]
        [InlineData("", false)]
        public void RenameTemplateMayOnlyNameTheFormsTextFields(string template, bool flagged)
        {
            Assert.Equal(flagged, StoreRoute(template).IsRenameTemplateCorrect);
        }
    }
}
