/*
 * Defines the Entity Framework model over a SQL Server Compact store: a provider configuration,
 * the entity classes and the ZonalOcrDb context that maps them. A Form owns its fields, template
 * images and routes, each child pointing back by FormId. RouteField links one Route to one Field
 * by id, with an optional AttributeId, so fields and routes relate many-to-many through it.
 * Constructors set defaults and create empty navigation sets, so a new graph can be filled in
 * before it is saved. OcrText and IsNewlyCreated live only in memory and are excluded from the
 * model.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.SqlServerCe;
using System.Linq;
using System.Collections.Concurrent;
using System.Data.Common;
using System.Data.Entity.SqlServerCompact;

namespace DataAccess.EntityModel {

    #region Forms

    /// <summary>
    /// Registers the SQL Server Compact 4.0 provider factory, provider services and execution
    /// strategy under the provider invariant name, so Entity Framework can open the store without
    /// provider entries in the config file, and the initializer that makes a new store.
    /// </summary>
    public class ZonalDbConfiguration : DbConfiguration {

        /// <summary>
        /// DefaultExecutionStrategy runs each operation once and does not retry failed commands.
        /// </summary>
        public ZonalDbConfiguration() {
            SetExecutionStrategy("System.Data.SqlServerCe.4.0",
                () => new DefaultExecutionStrategy());
            SetProviderFactory("System.Data.SqlServerCe.4.0", new SqlCeProviderFactory());
            SetProviderServices("System.Data.SqlServerCe.4.0", SqlCeProviderServices.Instance);
            // Entity Framework runs the registered initializer once per application domain, when
            // the context is first used.
            SetDatabaseInitializer(new ZonalOcrDbInitializer());
        }
    }

    /// <summary>
    /// One zone of a form, placed by X, Y, Width and Height on PageNumber, with its reading options
    /// stored as ints cast from the Argus enums.
    /// </summary>
    public class Field : ICloneable {

        #region Constructor

        /// <summary>
        /// Defaults: template drop-out on, normal type, character set AZaz09, English, and the
        /// plain OCR element type; RouteFields starts empty so links can be added before saving.
        /// </summary>
        public Field() {
            IsTemplateDropOut = true;
            Type = (int)ArgusOCRFieldType.Normal;
            CharacterSet = (int)ArgusOCRFieldCharacterSet.AZaz09;
            Language = (int)ArgusOCRFieldLanguage.English;
            FieldType = (int)ArgusOCRFieldElementType.OCR_FIELD;
            RouteFields = new HashSet<RouteField>();
        }

        #endregion

        /// <summary>
        /// Not mapped, as OnModelCreating ignores it, so the text exists only in memory and is lost
        /// on reload.
        /// </summary>
        public string OcrText { get; set; }

        public bool IsSpecialField => FieldType == (int)ArgusOCRFieldElementType.OCR_FIELD_SPECIAL;
        public bool IsBarcodeField => FieldType == (int)ArgusOCRFieldElementType.OCR_FIELD_BARCODE;
        /// <summary>
        /// Covers both the OCR and ICR element types; barcode and special fields are not text
        /// fields.
        /// </summary>
        public bool IsTextField => FieldType == (int)ArgusOCRFieldElementType.OCR_FIELD|| FieldType == (int)ArgusOCRFieldElementType.OCR_FIELD_ICR;
        public bool IsOcrField => FieldType == (int)ArgusOCRFieldElementType.OCR_FIELD;
        public bool IsIcrField => FieldType == (int)ArgusOCRFieldElementType.OCR_FIELD_ICR;

        #region Properties

        public int Id { get; set; }
        public int FormId { get; set; }
        public int? ProfileItemId { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// The zone coordinates are nullable, so a field can exist with no position or size set.
        /// </summary>
        public int? X { get; set; }
        public int? Y { get; set; }
        public int? Width { get; set; }
        public int? Height { get; set; }
        public int PageNumber { get; set; }
        public bool IsTemplateDropOut { get; set; }
        public int Type { get; set; }
        public int CharacterSet { get; set; }
        public int Language { get; set; }
        public int FieldType { get; set; }

        #endregion

        #region Navigation Properties

        public virtual Form Form { get; set; }
        public virtual ICollection<RouteField> RouteFields { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Shallow copy. The Form and RouteFields references are shared with the source, and
        /// OcrText is not copied.
        /// </summary>
        public object Clone() {
            // Id and FormId are copied as well, so the clone carries the same key as the source.
            return new Field {
                CharacterSet = CharacterSet,
                Form = Form,
                FormId = FormId,
                Height = Height,
                Id = Id,
                IsTemplateDropOut = IsTemplateDropOut,
                Language = Language,
                Name = Name,
                PageNumber = PageNumber,
                ProfileItemId = ProfileItemId,
                RouteFields = RouteFields,
                Type = Type,
                FieldType = FieldType,
                Width = Width,
                X = X,
                Y = Y
            };
        }

        #endregion

    }

    /// <summary>
    /// Root of a template: defaults to active, machine-print OCR mode and the first page included,
    /// with empty sets for fields, images and routes.
    /// </summary>
    public class Form {
        #region Constructor

        public Form() {
            IsActive = true;
            OcrMode = (int)ArgusOcrMode.MachinePrint;
            ExcludeFirstPage = false;
            Fields = new HashSet<Field>();
            TemplateImages = new HashSet<TemplateImage>();
            Routes = new HashSet<Route>();
        }

        /// <summary>
        /// Lets a caller flag a form that has not been saved yet; UpdateForm clears the flag after
        /// a successful save.
        /// </summary>
        public Form(bool isNewlyCreated) : this() => IsNewlyCreated = isNewlyCreated;

        #endregion

        public bool IsNewlyCreated { get; set; }

        /// <summary>
        /// Excludes only special fields, so unlike Field.IsTextField this sequence also includes
        /// barcode fields.
        /// </summary>
        public IEnumerable<Field> TextFields => Fields.Where(f => !f.IsSpecialField); 

        #region Properties

        public int Id { get; set; }
        public int? ProfileId { get; set; }
        public string Name { get; set; }
        public bool? CheckedAutomatedRouting { get; set; }
        public bool IsActive { get; set; }
        public int OcrMode { get; set; }
        public bool ExcludeFirstPage { get; set; }

        #endregion

        #region Navigation Properties

        public virtual ICollection<Field> Fields { get; set; }
        public virtual ICollection<TemplateImage> TemplateImages { get; set; }
        public virtual ICollection<Route> Routes { get; set; }

        #endregion

    }

    #endregion

    #region Login

    /// <summary>
    /// Stored sign-in details and the last server used; GetLogin reads the first row of this table.
    /// </summary>
    public class Login {

        #region Properties

        public int Id { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string LastServerAddress { get; set; }
        public int LastServerPort { get; set; }
        public bool IsManualServer { get; set; }
        public bool AutoLogin { get; set; }

        #endregion

    }

    #endregion

    #region Routing

    /// <summary>
    /// Defaults: enabled, not stored as a new version, profile not updated, and an empty
    /// RouteFields set.
    /// </summary>
    public class Route {
        #region Constructor

        public Route() {
            IsEnabled = true;
            StoreAsNewVersion = false;
            UpdateProfile = false;
            RouteFields = new HashSet<RouteField>();
        }

        #endregion

        #region Propeties

        public int Id { get; set; }
        public int FormId { get; set; }
        public int RouteTypeId { get; set; }
        public int ActionTypeId { get; set; }
        public int? SearchMethodId { get; set; }
        public string Name { get; set; }
        public string Path { get; set; }
        public bool? RecursiveSearch { get; set; }
        public bool? CreateNonExistent { get; set; }
        public string DefaultName { get; set; }
        /// <summary>
        /// Nullable; GetMaxFolderIndex takes the largest value per form and falls back to 0.
        /// </summary>
        public int? Index { get; set; }
        public long? ProfileId { get; set; }
        public long? AldenoRouteId { get; set; }
        public bool IsEnabled { get; set; }

        public bool? SaveProfileFieldsInDrawer { get; set; }
        
        public bool? IsRenameFileRequired { get; set; }
        public string RenameTemplate { get; set; }
        public bool StoreAsNewVersion { get; set; }
        public bool UpdateProfile { get; set; }

        #endregion

        #region Navigation Properties 

        public virtual Form Form { get; set; }
        public virtual ICollection<RouteField> RouteFields { get; set; }

        #endregion

    }

    /// <summary>
    /// Join row tying one Field to one Route by their ids, with an optional AttributeId.
    /// </summary>
    public class RouteField {
        #region Properties

        public int Id { get; set; }
        public int RouteId { get; set; }
        public int FieldId { get; set; }
        public long? AttributeId { get; set; }

        #endregion

        #region Navigation Properties

        public virtual Field Field { get; set; }
        public virtual Route Route { get; set; }

        #endregion
    }

    #endregion

    /// <summary>
    /// Holds the raw image bytes of a page with its extension and name; each image belongs to one
    /// form by FormId.
    /// </summary>
    public class TemplateImage {

        #region Propeties

        public int Id { get; set; }
        public int FormId { get; set; }
        public byte[] Image { get; set; }
        public string ImageExtension { get; set; }
        public string ImageName { get; set; }
        #endregion

        #region Navigation Properties

        public virtual Form Form { get; set; }

        #endregion

    }

    #region Database Context

    public class ZonalOcrDb : DbContext {

        /// <summary>
        /// The "name=" form makes Entity Framework take the connection string named ZonalOcrDb from
        /// the config file and throw when none is found.
        /// </summary>
        public ZonalOcrDb() : base("name=ZonalOcrDb") {}

        #region Forms

        public DbSet<Field> Fields { get; set; }
        public DbSet<Form> Forms { get; set; }
        public DbSet<TemplateImage> TemplateImages { get; set; }

        #endregion

        public DbSet<Login> Logins { get; set; }

        #region Routngs
        public DbSet<Route> Routes { get; set; }
        public DbSet<RouteField> RouteFields { get; set; }

        #endregion

        public DbSet<Configuration> Configurations { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder) {
            // The model is built from these classes; the table names are the plural DbSet names, and
            // the in-memory properties have no column.
            modelBuilder.Entity<Field>().Ignore(f => f.OcrText);
            modelBuilder.Entity<Form>().Ignore(f => f.IsNewlyCreated);
        }

    }

    #endregion
    /// <summary>
    /// A name/value pair; uniqueness of name is not enforced here, though getAllConfigurations keys
    /// its map by name.
    /// </summary>
    public class Configuration
    {
        public int Id { get; set; }

        public string name { get; set; }

        public string value { get; set; }
    }
}
