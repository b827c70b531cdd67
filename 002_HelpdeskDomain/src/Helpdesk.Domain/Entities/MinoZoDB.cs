/*
 * Serves as the Entity Framework 6 context for the helpdesk. Each DbSet property exposes one
 * entity type for querying and change tracking, Commit writes all pending changes, and
 * OnModelCreating sets the relationships that the entity attributes leave open. Most of those
 * relationships switch cascade delete off, and the last step removes the one-to-many cascade
 * convention, so deleting a principal row in a one-to-many link does not delete its dependants.
 * Callers change tracked entities through the sets, then call Commit to persist them.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration.Conventions;
using System.Linq.Expressions;
using Helpdesk.Domain.Entities.Admin;
using Helpdesk.Domain.Entities.Dashboard;
using Helpdesk.Domain.Entities.Feedback;
using Helpdesk.Domain.Entities.FAQ;
using Helpdesk.Domain.Entities.Forums;
using Helpdesk.Domain.Entities.HelpFiles;
using Helpdesk.Domain.Entities.Issues;
using Helpdesk.Domain.Entities.KB;
using Helpdesk.Domain.Entities.Reports;
using Helpdesk.Domain.Entities.Template;
using Helpdesk.Domain.Entities.Security;
using Helpdesk.Domain.Entities.Customization;


namespace Helpdesk.Domain.Entities
{
    public class MinoZoDB : DbContext
    {
        

        /// <summary>
        /// Entity Framework first looks this string up as a connection string name in the
        /// application config; if none exists, it uses the string as the database name under its
        /// default connection factory.
        /// </summary>
        public MinoZoDB() : base("MinoZoDB")
        {

        }

        /// <summary>
        /// The property name does not set the table name: an entity with a Table attribute, as
        /// Media and the report entities have, uses that name, and the others take a name derived
        /// from their class.
        /// </summary>
        public DbSet<Issue> issues { get; set; }
        public DbSet<Attachment> attachments { get; set; }

        public DbSet<Project> projects { get; set; }

        public DbSet<RelatedIssues> relatedIssues { get; set; }

        public DbSet<IssueProgress> issueProgress { get; set; }

        public DbSet<KnowledgeBase> knowledgeBase { get; set; }

        public DbSet<Media> media { get; set; }

        public DbSet<KnowledgeBaseRating> KBRating { get; set; }

        public DbSet<ReportType> reportTypes { get; set; }

        public DbSet<Category> categories { get; set; }

        public DbSet<Client> clients { get; set; }

        public DbSet<Impact> impact { get; set; }

        public DbSet<IssueStatus> issueStatus { get; set; }

        public DbSet<Priority> priorities { get; set; }

        public DbSet<ServiceType> serviceTypes { get; set; }

        public DbSet<Urgency> urgency { get; set; }

        public DbSet<SLA> sla { get; set; }

        public DbSet<Notification> notification { get; set; }

        public DbSet<Escalation> escalation { get; set; }

        public DbSet<Settings> settings { get; set; }

        public DbSet<ClientSettings> clientSettings { get; set; }

        public DbSet<LookupGrp> lookupGrps { get; set; }

        public DbSet<LookupList> lookupLists { get; set; }

        public DbSet<Holiday> holiday { get; set; }

        public DbSet<WorkingHours> workingHours { get; set; }

        public DbSet<Weekend> weekend { get; set; }

        public DbSet<TicketType> ticketTypes { get; set; }

        public DbSet<ResolutionCodes> resolutionCodes { get; set; }

        public DbSet<Department> departments { get; set; }

        public DbSet<PersonnelGroup> personnelGroup { get; set; }

        public DbSet<ArchivePref> archivePref { get; set; }

        public DbSet<ForumCategory> forumCategory { get; set; }

        public DbSet<Logo> logo { get; set; }

        public DbSet<AssignDetails> assignDetails { get; set; }

        public DbSet<AutoAssign> autoAssign { get; set; }

        public DbSet<AssignmentType> assignmentType { get; set; }

        public DbSet<Survey> surveys { get; set; }
        public DbSet<SurveyOptions> surveyOptions { get; set; }

        public DbSet<SurveyQuestions> surveyQuestions { get; set; }

        public DbSet<SurveyOptionTypes> surveyOptionTypes { get; set; }

        public DbSet<SurveySurveyQuestions> surveySurveyQuestions { get; set; }

        public DbSet<SurveyQuestionOptions> surveyQuestionOptions { get; set; }

        public DbSet<UserFeedback> userFeedback { get; set; }

        public DbSet<UserFeedbackAnswers> userFeedbackAnswers { get; set; }

        public DbSet<DashboardReport> dashboardReports { get; set; }

        public DbSet<UserDashboardReports> userDashboardReports { get; set; }

        public DbSet<FAQCategory> faqCategory { get; set; }

        public DbSet<FAQCategoryQuestion> faqQuestion { get; set; }

        public DbSet<ReportGroup> reportGroups { get; set; }

        public DbSet<ReportList> reportLists { get; set; }

        public DbSet<ReportTableList> reportTables { get; set; }

        public DbSet<ReportTableColumns> reportTableColumn { get; set; }

        public DbSet<CalvivelUser> user { get; set; }

        public DbSet<CalvivelRole> role { get; set; }

        public DbSet<Help> help { get; set; }

        public DbSet<ForumThread> forumThread { get; set; }

        public DbSet<ForumMessage> forumMessage { get; set; }

        public DbSet<Templates> templates { get; set; }

        public DbSet<Customizations> customizations { get; set; }

        public DbSet<ThemeElement> themeElements { get; set; }

        public DbSet<CustomFields> customFields { get; set; }

        public DbSet<CustomFieldData> customFieldData { get; set; }

        /// <summary>
        /// The row count returned by SaveChanges is dropped, and any validation or update exception
        /// from it reaches the caller unchanged; because the method is virtual, a derived context
        /// can replace it.
        /// </summary>
        public virtual void Commit()
        {
            base.SaveChanges();
        }
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // A category may point at a parent category through parentID, and a null parentID
            // marks a top-level category; WithMany() has no argument because Category holds no
            // collection of its children.
            modelBuilder.Entity<Category>().HasOptional(c => c.parentCategory).WithMany().HasForeignKey(s => s.parentID);


            // HasRequired makes categoryId a non-null column, so an issue cannot be stored without
            // a category.
            modelBuilder.Entity<Issue>().HasRequired(i=>i.category).WithMany().HasForeignKey(c=>c.categoryId);
            modelBuilder.Entity<Issue>().HasRequired(i => i.client).WithMany().HasForeignKey(i => i.clientId).WillCascadeOnDelete(false);
            // Issue reaches the user table through createdBy, modifiedBy, assignedTo and
            // identifiedBy; with cascade on, deleting one user would reach the same Issue rows by
            // several paths at once, so each of these links turns cascade off.
            modelBuilder.Entity<Issue>().HasRequired(i => i.createdByUser).WithMany().HasForeignKey(i => i.createdBy).WillCascadeOnDelete(false);
            modelBuilder.Entity<Issue>().HasOptional(i => i.modifiedByUser).WithMany().HasForeignKey(i => i.modifiedBy).WillCascadeOnDelete(false);
            modelBuilder.Entity<Issue>().HasOptional(i => i.assignedToUser).WithMany().HasForeignKey(i => i.assignedTo).WillCascadeOnDelete(false);
            modelBuilder.Entity<Issue>().HasRequired(i => i.identifiedByUser).WithMany().HasForeignKey(i => i.identifiedBy).WillCascadeOnDelete(false);

           
            // Both ends of a RelatedIssues row are required issues, and the two keys into Issue
            // would otherwise give a deleted issue two cascade paths into this table.
            modelBuilder.Entity<RelatedIssues>().HasRequired(r=>r.parentIssue).WithMany().HasForeignKey(p=>p.parentIssueId).WillCascadeOnDelete(false);
            modelBuilder.Entity<RelatedIssues>().HasRequired(r => r.relatedIssue).WithMany().HasForeignKey(a => a.relatedIssueId).WillCascadeOnDelete(false);

           
            modelBuilder.Entity<UserDashboardReports>().HasRequired(r => r.user).WithMany().HasForeignKey(r => r.UserId).WillCascadeOnDelete(false);
            modelBuilder.Entity<UserDashboardReports>().HasRequired(r => r.report_type).WithMany().HasForeignKey(r => r.reportTypeId).WillCascadeOnDelete(false) ;

            modelBuilder.Entity<CustomFieldData>().HasRequired(c => c.custom_field).WithMany().HasForeignKey(p => p.customColumnID).WillCascadeOnDelete(false);

            

            modelBuilder.Entity<CalvivelUser>().HasRequired(u=>u.client).WithMany().HasForeignKey(u=>u.clientId).WillCascadeOnDelete(false);
            // Users and roles link many-to-many with no entity class for the link; the join table
            // webpages_UsersInRoles holds userId from the CalvivelUser side and roleId from the
            // CalvivelRole side. Join rows still cascade when a user or role is deleted, because
            // only the one-to-many convention is removed below.
            modelBuilder.Entity<CalvivelUser>().HasMany<CalvivelRole>(p => p.roles).WithMany(t => t.users).Map(mc =>
            {
                mc.ToTable("webpages_UsersInRoles");
                mc.MapLeftKey("userId");
                 mc.MapRightKey("roleId");
            });
            modelBuilder.Entity<DashboardReport>().HasRequired(r => r.reportType).WithMany().HasForeignKey(r => r.reportTypeId).WillCascadeOnDelete(false);

            modelBuilder.Entity<KnowledgeBase>().HasRequired(k => k.category).WithMany().HasForeignKey(c=>c.categoryId).WillCascadeOnDelete(false);

           

           

            // Conventions apply when the model is built after this method returns, so this removal
            // still covers every relationship above; required links with no explicit
            // WillCascadeOnDelete, such as Issue to category, get no cascade delete.
            modelBuilder.Conventions.Remove<OneToManyCascadeDeleteConvention>();
            
        }
    }
}
