using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Helpdesk.Domain.Entities.Admin;
using Helpdesk.Domain.Entities.Security;

namespace Helpdesk.Domain.Entities.Issues
{
    /// <summary>
    /// Represents a ticket: an incident or a service request (lt_ticket_type).
    /// </summary>
    [Table("t_issues")]
    public class Issue : Helpdesk.Domain.Abstract.IEntity
    {
        [DisplayName("ID")]
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ID { get; set; }

        [Column("issue_summary")]
        [DisplayName("Summary")]
        [Required(ErrorMessage = "Please enter the summary")]
        public virtual string issueSummary { get; set; }

        [Column("issue_desc")]
        [DisplayName("Description")]
        public virtual string issueDesc { get; set; }

        [Column("identified_by")]
        [DisplayName("Identified By")]
        public virtual int identifiedBy { get; set; }

        [Column("identified_on")]
        [DisplayName("Identified Date")]
        public virtual DateTime? identifiedDate { get; set; }

        [Column("target_resolution_date")]
        [DisplayName("Target Resolution Date")]
        public virtual DateTime? targetResolutionDate { get; set; }

        [Column("assigned_to")]
        [DisplayName("Assigned To")]
        public virtual int? assignedTo { get; set; }

        [Column("assigned_date")]
        public virtual DateTime? assignedDate { get; set; }

        [Column("category_id")]
        [DisplayName("Category")]
        public virtual int? categoryId { get; set; }

        [Column("sub_category_id")]
        [ForeignKey("subCategory")]
        [DisplayName("Sub-category")]
        public virtual int? subCategoryId { get; set; }

        [Column("client_id")]
        [DisplayName("Client")]
        public virtual int clientId { get; set; }

        [Column("project_id")]
        [ForeignKey("project")]
        [DisplayName("Project")]
        public virtual int? relatedProject { get; set; }

        [Column("status_id")]
        [ForeignKey("status")]
        [DisplayName("Status")]
        public virtual int statusId { get; set; }

        [Column("priority_id")]
        [ForeignKey("priority")]
        [DisplayName("Priority")]
        public virtual int priorityId { get; set; }

        [Column("urgency_id")]
        [ForeignKey("urgency")]
        [DisplayName("Urgency")]
        public virtual int urgencyId { get; set; }

        [Column("impact_id")]
        [ForeignKey("impact")]
        [DisplayName("Impact")]
        public virtual int impactId { get; set; }

        [Column("ticket_type")]
        [ForeignKey("ticketType")]
        [DisplayName("Ticket Type")]
        public virtual int ticketTypeId { get; set; }

        [Column("service_type_id")]
        [ForeignKey("serviceType")]
        [DisplayName("Service Type")]
        public virtual int serviceTypeId { get; set; }

        [Column("resolution_code_id")]
        [ForeignKey("resolutionCode")]
        [DisplayName("Resolution Code")]
        public virtual int? resolutionCodeId { get; set; }

        [Column("request_cost")]
        [DisplayName("Request Cost")]
        public virtual decimal? requestCost { get; set; }

        [Column("approved_by")]
        [ForeignKey("approvedByUser")]
        [DisplayName("Approved By")]
        public virtual int? approvedBy { get; set; }

        [Column("approved_date")]
        public virtual DateTime? approvedDate { get; set; }

        [Column("created_on")]
        public virtual DateTime createdOn { get; set; }

        [Column("created_by")]
        public virtual int createdBy { get; set; }

        [Column("modified_by")]
        public virtual int? modifiedBy { get; set; }

        [Column("modified_on")]
        public virtual DateTime? modifiedOn { get; set; }

        [Column("first_response_date")]
        public virtual DateTime? firstResponseDate { get; set; }

        [Column("actual_resolution_date")]
        [DisplayName("Actual Resolution Date")]
        public virtual DateTime? actualResolutionDate { get; set; }

        [Column("resolution_summary")]
        [DisplayName("Resolution Summary")]
        public virtual string resolutionSummary { get; set; }

        [Column("history_info")]
        public virtual string historyInfo { get; set; }

        [Column("cc_email_list")]
        [DisplayName("CC Email List")]
        public virtual string ccEmailList { get; set; }

        public virtual int? rating { get; set; }

        [Column("total_raters")]
        public virtual int? totalRaters { get; set; }

        [Column("average_rating")]
        public virtual decimal? averageRating { get; set; }

        [Column("escalation_level")]
        public virtual int? escalationLevel { get; set; }

        public virtual CalvivelUser identifiedByUser { get; set; }
        public virtual CalvivelUser assignedToUser { get; set; }
        public virtual CalvivelUser approvedByUser { get; set; }
        public virtual CalvivelUser createdByUser { get; set; }
        public virtual CalvivelUser modifiedByUser { get; set; }
        public virtual Category category { get; set; }
        public virtual Category subCategory { get; set; }
        public virtual Client client { get; set; }
        public virtual Project project { get; set; }
        public virtual IssueStatus status { get; set; }
        public virtual Priority priority { get; set; }
        public virtual Urgency urgency { get; set; }
        public virtual Impact impact { get; set; }
        public virtual TicketType ticketType { get; set; }
        public virtual ServiceType serviceType { get; set; }
        public virtual ResolutionCodes resolutionCode { get; set; }

        public virtual ICollection<IssueProgress> progress { get; set; }
        public virtual ICollection<Attachment> attachments { get; set; }
        public virtual ICollection<RelatedIssues> parentOfIssues { get; set; }
        public virtual ICollection<RelatedIssues> relatedToIssues { get; set; }

        /// <summary>
        /// Copies the ticket's values and the references that the change history reads.
        /// </summary>
        public Issue DeepCopy()
        {
            return new Issue()
            {
                ID = this.ID, issueSummary = this.issueSummary, issueDesc = this.issueDesc,
                identifiedBy = this.identifiedBy, identifiedDate = this.identifiedDate, targetResolutionDate = this.targetResolutionDate,
                assignedTo = this.assignedTo, assignedDate = this.assignedDate, categoryId = this.categoryId,
                subCategoryId = this.subCategoryId, clientId = this.clientId, relatedProject = this.relatedProject,
                statusId = this.statusId, priorityId = this.priorityId, urgencyId = this.urgencyId, impactId = this.impactId,
                ticketTypeId = this.ticketTypeId, serviceTypeId = this.serviceTypeId, resolutionCodeId = this.resolutionCodeId,
                requestCost = this.requestCost, approvedBy = this.approvedBy, approvedDate = this.approvedDate,
                createdOn = this.createdOn, createdBy = this.createdBy, modifiedBy = this.modifiedBy, modifiedOn = this.modifiedOn,
                firstResponseDate = this.firstResponseDate, actualResolutionDate = this.actualResolutionDate,
                resolutionSummary = this.resolutionSummary, historyInfo = this.historyInfo, ccEmailList = this.ccEmailList,
                rating = this.rating, totalRaters = this.totalRaters, averageRating = this.averageRating,
                escalationLevel = this.escalationLevel,
                status = this.status, priority = this.priority, impact = this.impact, urgency = this.urgency,
                serviceType = this.serviceType, category = this.category, subCategory = this.subCategory,
                ticketType = this.ticketType, identifiedByUser = this.identifiedByUser, resolutionCode = this.resolutionCode
            };
        }
    }
}
