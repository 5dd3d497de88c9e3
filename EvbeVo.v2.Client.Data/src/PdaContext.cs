/*
 * Gives the app an Entity Framework Core context over a local SQLite file, with one DbSet per
 * stored entity plus two entities read from database views. The constructor sets up the native
 * SQLite bundle and can create the schema. OnConfiguring runs when the context is first used and
 * picks the database file from a fixed list of candidate paths. OnModelCreating first attaches
 * shared value converters to every Guid, DateTime, DateTimeOffset and byte[] property. It then
 * hands per-entity configuration to the static model builders and finally maps the two view
 * entities onto database views by name.
 */
using EvbeVo.v2.Client.Data.ModelBuilders;
using EvbeVo.v2.Client.Domain.Entities;
using Microsoft.EntityFrameworkCore;
using Xamarin.Essentials;

namespace EvbeVo.v2.Client.Data
{
    using System;
    using System.IO;
   

    using EvbeVo.v2.Client.Data.Converters;

    public class PdaContext : DbContext
    {
        /// <summary>
        /// Subfolder searched in the first two candidate paths; the last fallback sits directly in
        /// the app data directory without it.
        /// </summary>
        const string cFolderName = "Tornevel";

        /// <summary>
        /// Pass true to create the schema during construction; the default skips that database
        /// check.
        /// </summary>
        public PdaContext(bool checkCreated = false)
        {
            // Registers the native SQLite provider for SQLitePCL; this has to happen before
            // EnsureCreated or any query opens a connection, which is why it runs ahead of the
            // check below.
            SQLitePCL.Batteries_V2.Init();
            if (checkCreated)
            {
                // Creates the database and all tables of this model when none exist, but does not
                // alter an existing schema, so new entities or columns are not added to an old
                // file by this call; entities mapped with ToView get no table here.
                Database.EnsureCreated();
            }
        }

        /// <summary>
        /// By EF Core convention each DbSet's entity maps to a table named after the property,
        /// unless a model builder called in OnModelCreating says otherwise.
        /// </summary>
        public DbSet<Afspraak> Afspraak { get; set; }

        public DbSet<AfspraakActiviteit> AfspraakActiviteit { get; set; }

        public DbSet<AfspraakDatum> AfspraakDatum { get; set; }

        public DbSet<AfspraakStatus> AfspraakStatus { get; set; }

        public DbSet<AfsprakenLijst> AfsprakenLijst { get; set; }

        public DbSet<ArtikelSamenGesteldProduct> ArtikelSamenGesteldProduct { get; set; }

        public DbSet<BestelStatus> BestelStatus { get; set; }

        public DbSet<BomItemList> BomItemList { get; set; }

        public DbSet<BomItemListAction> BomItemListAction { get; set; }

        public DbSet<BomKenmerk> BomKenmerk { get; set; }

        public DbSet<ContactPersoon> ContactPersoon { get; set; }

        public DbSet<Contract> Contract { get; set; }

        public DbSet<DocumentBeheer> DocumentBeheer { get; set; }

        public DbSet<DocumentBeheerSoort> DocumentBeheerSoort { get; set; }

        public DbSet<DriveRegistration> DriveRegistration { get; set; }

        public DbSet<GpsLog> GpsLog { get; set; }

        public DbSet<KeuringsCheckListAntwoord> KeuringsCheckListAntwoord { get; set; }

        public DbSet<KeuringsCheckListAntwoordEenheid> KeuringsCheckListAntwoordEenheid { get; set; }

        public DbSet<KeuringsCheckListAntwoordGroep> KeuringsCheckListAntwoordGroep { get; set; }

        public DbSet<KeuringsCheckListExtraHandelingen> KeuringsCheckListExtraHandelingen { get; set; }

        public DbSet<KeuringsCheckListExtraHandelingenDebiteur> KeuringsCheckListExtraHandelingenDebiteur { get; set; }
        
        public DbSet<KeuringsCheckListExtraHandelingenPerSoortCategorie> KeuringsCheckListExtraHandelingenPerSoortCategorie { get; set; }

        public DbSet<KeuringsCheckListGroep> KeuringsCheckListGroep { get; set; }

        public DbSet<KeuringsCheckListVraag> KeuringsCheckListVraag { get; set; }

        public DbSet<KeuringsObject> KeuringsObject { get; set; }

        public DbSet<KeuringsObjectLokatie> KeuringsObjectLokatie { get; set; }

        public DbSet<KeuringsObjectOnderhoudActies> KeuringsObjectOnderhoudActies { get; set; }

        public DbSet<KeuringsObjectProfiel> KeuringsObjectProfiel { get; set; }

        public DbSet<KeuringsResultaat> KeuringsResultaat { get; set; }

        public DbSet<KeuringsResultaatBevindingen> KeuringsResultaatBevindingen { get; set; }

        public DbSet<KeuringsResultaatCheckList> KeuringsResultaatCheckList { get; set; }

        public DbSet<KeuringsResultaatVervangenOnderdeel> KeuringsResultaatVervangenOnderdeel { get; set; }

        public DbSet<KeuringsResultaatWerkzaamheden> KeuringsResultaatWerkzaamheden { get; set; }

        public DbSet<KeuringsType> KeuringsType { get; set; }

        public DbSet<Keuzelijst> Keuzelijst { get; set; }

        public DbSet<Licentie> Licentie { get; set; }

        public DbSet<Medewerker> Medewerker { get; set; }

        public DbSet<Notities> Notities { get; set; }

        public DbSet<NotitiesCategorie> NotitiesCategorie { get; set; }

        public DbSet<PartsRequest> PartsRequest { get; set; }

        public DbSet<PdaInstellingen> PdaInstellingen { get; set; }

        public DbSet<PdaInstellingenGebr_device> PdaInstellingenGebr_device { get; set; }

        public DbSet<Relatie> Relatie { get; set; }

        public DbSet<RelatiePlanningConfig> RelatiePlanningConfig { get; set; }

        public DbSet<RelatieSoortnummer> RelatieSoortnummer { get; set; }

        public DbSet<ReparatieStatus> ReparatieStatus { get; set; }

        public DbSet<ServiceOrder> ServiceOrder { get; set; }

        public DbSet<ServiceOrderKeuringsObjectCategorie> ServiceOrderKeuringsObjectCategorie { get; set; }

        public DbSet<StamtabelArtikelen> StamtabelArtikelen { get; set; }

        public DbSet<StamtabelArtikelGroep> StamtabelArtikelGroep { get; set; }

        public DbSet<StamtabelArtikelPerSoortCategorie> StamtabelArtikelPerSoortCategorie { get; set; }

        public DbSet<StamtabelContractPrijs> StamtabelContractPrijs { get; set; }

        public DbSet<StamtabelkenmerkCategorieOpties> StamtabelkenmerkCategorieOpties { get; set; }

        public DbSet<StamtabelKeuringsObjectKenmerk> StamtabelKeuringsObjectKenmerk { get; set; }

        public DbSet<StamtabelKeuringsObjectKenmerkConfig> StamtabelKeuringsObjectKenmerkConfig { get; set; }

        public DbSet<StamtabelKeuringsResultaatActie> StamtabelKeuringsResultaatActie { get; set; }

        public DbSet<StamtabelkeuringsResultaatcheckList> StamtabelkeuringsResultaatcheckList { get; set; }

        public DbSet<StamtabelKeuringsResultaatVervolgAktie> StamtabelKeuringsResultaatVervolgAktie { get; set; }

        public DbSet<StamtabelKeuringsResultaatWerkzaamheden> StamtabelKeuringsResultaatWerkzaamheden { get; set; }

        public DbSet<StamtabelLabelsOptioneleVelden> StamtabelLabelsOptioneleVelden { get; set; }

        public DbSet<StamtabelMagazijn> StamtabelMagazijn { get; set; }

        public DbSet<StamtabelOnderhoudActies> StamtabelOnderhoudActies { get; set; }

        public DbSet<StandaardVervangenOnderdeel> StandaardVervangenOnderdeel { get; set; }

        public DbSet<SubObjectCategorie> SubObjectCategorie { get; set; }

        public DbSet<TableHistory> TableHistory { get; set; }

        public DbSet<ValidationRules> ValidationRules { get; set; }

        public DbSet<Versie> Versie { get; set; }

        public DbSet<Voertuig> Voertuig { get; set; }

        public DbSet<WorkShift> WorkShift { get; set; }

        public DbSet<WorkShiftActivity> WorkShiftActivity { get; set; }

        public DbSet<WorkshiftBookingType> WorkshiftBookingType { get; set; }

        public DbSet<ProjectMain> ProjectMain { get; set; }

        public DbSet<task> Task { get; set; }

        public DbSet<Annotations> Annotations { get; set; }
        public DbSet<AnnotationMaps> AnnotationMaps { get; set; }

        public DbSet<AnnotationIcons> AnnotationIcons { get; set; }

        /// <summary>
        /// These two sets get their keys and view names at the end of OnModelCreating and read from
        /// the views whose CREATE VIEW statements are listed in ViewQueries, so those views must
        /// exist in the database file.
        /// </summary>
        public DbSet<Domain.Entities.Views.AdditionalActionView> AdditionalActionViews { get; set; }

        public DbSet<Domain.Entities.Views.ServiceOrderPlannedObjectsView> ServiceOrderPlannedObjectsViews { get; set; }

        /// <summary>
        /// The first candidate file that exists wins; the last candidate is used even when absent,
        /// and SQLite then creates the file on open.
        /// </summary>
        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            // Rewrites the internal app data path into the app's external storage folder, so
            // /data/user/0/<package>/files/Tornevel/localstore.db becomes
            // /storage/emulated/0/Android/data/<package>/files/Tornevel/localstore.db; if the path
            // does not contain that prefix, Replace leaves it unchanged.
            string androidDataLocation = Path.Combine(FileSystem.AppDataDirectory, cFolderName, "localstore.db").Replace("/data/user/0", "/storage/emulated/0/Android/data");

            string path = androidDataLocation;

            if (!File.Exists(path))
            {
                 // Second candidate, used only when the external app folder holds no database
                 // file: the Tornevel folder at the root of shared storage.
                 path = Path.Combine("/storage/emulated/0", cFolderName, "localstore.db");
            }

            // Any exception while probing this path also ends in the same internal fallback, so
            // configuration still produces a path.
            try
            {
                if (!File.Exists(path))
                {
                    path = Path.Combine(FileSystem.AppDataDirectory, "localstore.db");
                }
            }
            catch
            {
                path = Path.Combine(FileSystem.AppDataDirectory, "localstore.db");
            }

            // The connection string sets only the file name, so the provider's default open mode
            // applies.
            optionsBuilder.UseSqlite($"Filename={path}");
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);

            // Covers every entity type already found from the DbSets and their navigations,
            // attaching converters property by property before any per-entity builder runs.
            foreach (var entityType in modelBuilder.Model.GetEntityTypes())
            {
                foreach (var property in entityType.GetProperties())
                {
                    // Nullable and non-nullable forms share one converter; EF Core does not pass
                    // null values to a value converter.
                    if (property.ClrType == typeof(Guid) || property.ClrType == typeof(Guid?))
                    {
                        property.SetValueConverter(GuidStringConverter.GuidConverter);
                    }

                    if (property.ClrType == typeof(DateTime) || property.ClrType == typeof(DateTime?))
                    {
                        property.SetValueConverter(UnixDateConverter.DateTimeConverter);
                    }

                    if (property.ClrType == typeof(DateTimeOffset) || property.ClrType == typeof(DateTimeOffset?))
                    {
                        property.SetValueConverter(UnixDateConverter.DateTimeOffsetConverter);
                    }

                    if (property.ClrType == typeof(byte[]))
                    {
                        property.SetValueConverter(ByteArrayToStringConverter.ByteArrayConverter);
                    }
                }
            }

            // Keys, relations and column settings come from these static builders; they run after
            // the converter pass, so a builder that sets a converter on the same property replaces
            // the shared one.
            AfspraakModelBuilder.BuildModel(modelBuilder);
            AfspraakActiviteitModelBuilder.BuildModel(modelBuilder);
            AfspraakDatumModelBuilder.BuildModel(modelBuilder);
            AfspraakStatusModelBuilder.BuildModel(modelBuilder);
            KeuringsObjectModelBuilder.BuildModel(modelBuilder);
            KeuringsObjectLokatieModelBuilder.BuildModel(modelBuilder);
            KeuringsResultaatModelBuilder.BuildModel(modelBuilder);
            KeuringsResultaatVervangenOnderdeelModelBuilder.BuildModel(modelBuilder);
            RelatieModelBuilder.BuildModel(modelBuilder);
            ServiceOrderModelBuilder.BuildModel(modelBuilder);
            ServiceOrderKeuringsObjectCategorieModelBuilder.BuildModel(modelBuilder);
            StamtabelKeuringsObjectKenmerkModelBuilder.BuildModel(modelBuilder);
            StamtabelKeuringsObjectKenmerkConfigModelBuilder.BuildModel(modelBuilder);
            KeuringsResultaatCheckListModelBuilder.BuildModel(modelBuilder);
            KeuringsCheckListExtraHandelingenModelBuilder.BuildModel(modelBuilder);
            KeuringsCheckListExtraHandelingenPerSoortCategorieModelBuilder.BuildModel(modelBuilder);
            PartsRequestModelBuilder.BuildModel(modelBuilder);
            ReparatieStatusModelBuilder.BuildModel(modelBuilder);
            AnnotationModelBuilder.BuildModel(modelBuilder);

            // ToView maps the entity to an existing view of this name instead of a table, and
            // HasKey gives EF Core the identity it uses for change tracking.
            modelBuilder.Entity<Domain.Entities.Views.AdditionalActionView>().ToView("AdditionalActionView")
                .HasKey(x => x.KeuringsObjectId);

            modelBuilder.Entity<Domain.Entities.Views.ServiceOrderPlannedObjectsView>().ToView("ServiceOrderPlannedObjectsView")
                .HasKey(x => x.ServiceOrderId);
        }
    }
}
