-- Seed rows the MinoZo code assumes, loaded after MinoZo.sql (tables) and Procedures.sql.
-- Users (password = user name + "123", hashed as System.Web.Helpers.Crypto.HashPassword does):
-- admin (admin), tech (technician), manager (manager), client (client).

-- Roles and the client, project, department and group the users belong to
INSERT INTO webpages_roles (roleid, rolename) VALUES (1, 'admin'), (2, 'manager'), (3, 'technician'), (4, 'client');
INSERT INTO lt_client (ID, client_name, client_location, client_contact_pers, email, phone_num) VALUES
  (1, 'MinoZo', 'Head office', 'Carl Client', 'client@minozo.local', '555-0100');
INSERT INTO lt_project (ID, project_name, project_code, project_desc, client_id, start_date, end_date) VALUES
  (1, 'Helpdesk rollout', 'HD', 'Default project of client 1', 1, '2026-01-01', NULL);
INSERT INTO lt_dept (ID, dept_name, location) VALUES (1, 'IT Support', 'Head office');
INSERT INTO lt_personnel_grp (ID, group_name, group_email, cost_per_day) VALUES (1, 'Service desk', 'servicedesk@minozo.local', 250.00);

INSERT INTO t_user (userId, userName, email, firstName, lastName, phone, personnelNumber, emailSMSGateway, jobTitle,
                           activeUser, available, isRequestApprover, clientId, projectId, deptno, personnelGroup) VALUES
  (1, 'admin', 'admin@minozo.local', 'Ada', 'Admin', '555-0101', 'E001', NULL, 'Administrator', 1, 1, 1, 1, 1, 1, 1),
  (2, 'tech', 'tech@minozo.local', 'Tess', 'Technician', '555-0102', 'E002', NULL, 'Technician', 1, 1, 0, 1, 1, 1, 1),
  (3, 'manager', 'manager@minozo.local', 'Max', 'Manager', '555-0103', 'E003', NULL, 'Service desk manager', 1, 1, 1, 1, 1, 1, 1),
  (4, 'client', 'client@minozo.local', 'Carl', 'Client', '555-0104', 'C001', NULL, 'Employee', 1, 1, 0, 1, 1, NULL, NULL);
INSERT INTO webpages_Membership (UserId, CreateDate, ConfirmationToken, IsConfirmed, LastPasswordFailureDate,
                                        PasswordFailuresSinceLastSuccess, Password, PasswordChangedDate, PasswordSalt) VALUES
  (1, NOW(), NULL, 1, NULL, 0, 'AAR706c7sQMx9xOpUaIsD04OHEQ0ZvHs68s+rbVguA4gExqELL857A1ZnWMc3Qv11Q==', NOW(), ''),
  (2, NOW(), NULL, 1, NULL, 0, 'AB4buXF3kTk2kCH/nYPYRI2pYwdCAB0NsbQOU8WGqANMSWIzr7hyYxNnL2NKgCxPEQ==', NOW(), ''),
  (3, NOW(), NULL, 1, NULL, 0, 'AHRj+mM2ElxPbshHksH7u7BMoTfYggwMHWTEguS0C1cUDcS/GgAFVGDUk0IiOL9KGw==', NOW(), ''),
  (4, NOW(), NULL, 1, NULL, 0, 'AGjKXNonezH5UGa40vNzhHrifWt4s93TzLB+khMCymbyxjKT4v/O9k5smjXdl+Pl0g==', NOW(), '');
INSERT INTO webpages_UsersInRoles (userId, roleId) VALUES (1, 1), (2, 3), (3, 2), (4, 4);

-- Ticket lookups (status 1 = New; ids 1 for service type and category, 2 a sub-category of 1)
INSERT INTO lt_status (ID, code_desc) VALUES (1, 'New'), (2, 'Closed'), (3, 'In Progress'), (4, 'On Hold');
INSERT INTO lt_priority (ID, code_desc) VALUES (1, 'High'), (2, 'Low'), (3, 'Medium');
INSERT INTO lt_impact (ID, code_desc) VALUES (1, 'High'), (2, 'Low'), (3, 'Medium');
INSERT INTO lt_urgency (ID, code_desc) VALUES (1, 'High'), (2, 'Low'), (3, 'Medium');
INSERT INTO lt_service_type (ID, code_desc) VALUES (1, 'Hardware'), (2, 'Software'), (3, 'Network'), (4, 'Access request');
INSERT INTO lt_category (ID, code_desc, parent_id) VALUES
  (1, 'Hardware', NULL), (2, 'Printers', 1), (3, 'Software', NULL), (4, 'Laptops', 1),
  (5, 'Email', 3), (6, 'Network', NULL), (7, 'VPN', 6);
INSERT INTO lt_ticket_type (ID, code_desc) VALUES (1, 'Incident'), (2, 'Service Request');
INSERT INTO lt_resolution_code (ID, code_desc) VALUES
  (1, 'Fixed'), (2, 'Workaround provided'), (3, 'Duplicate'), (4, 'Cannot reproduce'), (5, 'User training');
INSERT INTO lt_assignment_type (ID, code_desc) VALUES (1, 'Round Robin'), (2, 'Load Balanced');
INSERT INTO lt_survey_option_types (ID, code_desc) VALUES (1, 'RadioButton'), (2, 'Checkbox'), (3, 'Text');

-- SLAs of client 1 per priority (sla_period_type: 0 minute, 1 hour, 2 day, 3 month), working time, archiving
INSERT INTO t_sla (ID, sla_name, Subcategory_id, category_id, urgency_id, priority_id, client_id, project_id, sla_period_type, sla_period) VALUES
  (1, 'High: 8 hours', NULL, NULL, NULL, 1, 1, NULL, 1, 8),
  (2, 'Low: 5 days', NULL, NULL, NULL, 2, 1, NULL, 2, 5),
  (3, 'Medium: 2 days', NULL, NULL, NULL, 3, 1, NULL, 2, 2);
INSERT INTO lt_working_hours (ID, startTime, endTime) VALUES (1, '09:00:00', '17:00:00');
INSERT INTO lt_weekend (ID, weekendDay) VALUES (1, 6), (2, 7);
INSERT INTO lt_archive_pref (ID, archiveType, isArchive, archiveDays) VALUES (1, 'Incident', 0, 365), (2, 'Service Request', 0, 365);

-- Notifications ($... keywords are replaced per ticket) and the settings that name them
INSERT INTO t_notification (ID, name, summary, detail, notif_type, publish_on_client_site, start_date, expiry_date) VALUES
  (1, 'Ticket opened', '$ticketType opened: $ticketSummary',
   '<p>Dear $Requestor,</p><p>Your $ticketType $ticketID ($ticketSummary) has been logged with priority $ticketPriority.</p><p>$link</p><p>$helpdesk</p>', 'email', 0, '2026-01-01', NULL),
  (2, 'Ticket closed', '$ticketType closed: $ticketSummary',
   '<p>Dear $Requestor,</p><p>Your $ticketType $ticketID ($ticketSummary) is now $ticketStatus.</p><p>$progress</p><p>$helpdesk</p>', 'email', 0, '2026-01-01', NULL),
  (3, 'Ticket updated', '$ticketType updated: $ticketSummary',
   '<p>$ticketType $ticketID ($ticketSummary) was updated; status $ticketStatus.</p><p>$progress</p><p>$link</p>', 'email', 0, '2026-01-01', NULL),
  (4, 'Ticket assigned', '$ticketType assigned to you: $ticketSummary',
   '<p>Dear $Technician,</p><p>$ticketType $ticketID ($ticketSummary, priority $ticketPriority) has been assigned to you.</p><p>$link</p>', 'email', 0, '2026-01-01', NULL),
  (5, 'Satisfaction survey', 'How did we do? $ticketSummary',
   '<p>Dear $Requestor,</p><p>Please tell us about the handling of $ticketType $ticketID: $link</p>', 'email', 0, '2026-01-01', NULL),
  (6, 'Welcome', 'Welcome to the MinoZo helpdesk', '<p>Log tickets, follow them and search the knowledge base here.</p>', 'web', 1, '2026-01-01', NULL);

INSERT INTO lt_settings (ID, code_name, code_desc, display_order, setting_type, lookup_table_name, default_value) VALUES
  (1, 'DEFAULT_PRIORITY', 'Default priority of a new ticket', 1, 'lookup', 'priority', '3'),
  (2, 'DEFAULT_IMPACT', 'Default impact of a new ticket', 2, 'lookup', 'impact', '3'),
  (3, 'DEFAULT_URGENCY', 'Default urgency of a new ticket', 3, 'lookup', 'urgency', '3'),
  (4, 'REQ_SEND_OPEN_ISSUE_MSG', 'Mail the requestor when a ticket is opened', 4, 'bool', NULL, 'true'),
  (5, 'CC_SEND_OPEN_ISSUE_MSG', 'Copy the CC list when a ticket is opened', 5, 'bool', NULL, 'false'),
  (6, 'NOTIF_OPEN_ISSUE', 'Notification for an opened ticket', 6, 'lookup', 'notification', '1'),
  (7, 'NOTIFY_TECH', 'Tell technicians about new incidents', 7, 'bool', NULL, 'true'),
  (8, 'NOTIFY_TECH_LIST', 'Technicians told about new incidents', 8, 'multi', 'user', '2'),
  (9, 'NOTIFY_SR_TECH', 'Tell technicians about new service requests', 9, 'bool', NULL, 'true'),
  (10, 'NOTIFY_SR_TECH_LIST', 'Technicians told about new service requests', 10, 'multi', 'user', '2'),
  (11, 'REQ_SEND_CLOSED_ISSUE_MSG', 'Mail the requestor when a ticket is closed', 11, 'bool', NULL, 'true'),
  (12, 'CC_SEND_CLOSED_ISSUE_MSG', 'Copy the CC list when a ticket is closed', 12, 'bool', NULL, 'false'),
  (13, 'NOTIF_CLOSED_ISSUE', 'Notification for a closed ticket', 13, 'lookup', 'notification', '2'),
  (14, 'TECH_SEND_UPDATED_ISSUE_MSG', 'Mail the technician when a ticket is updated', 14, 'bool', NULL, 'true'),
  (15, 'TECH_NOTIF_UPDATED_ISSUE', 'Notification to the technician for an updated ticket', 15, 'lookup', 'notification', '3'),
  (16, 'REQ_SEND_UPDATED_ISSUE_MSG', 'Mail the requestor when a ticket is updated', 16, 'bool', NULL, 'true'),
  (17, 'CC_SEND_UPDATED_ISSUE_MSG', 'Copy the CC list when a ticket is updated', 17, 'bool', NULL, 'false'),
  (18, 'NOTIF_UPDATED_ISSUE', 'Notification for an updated ticket', 18, 'lookup', 'notification', '3'),
  (19, 'NOTIF_ASSIGN_TECH', 'Notification to the assigned technician', 19, 'lookup', 'notification', '4'),
  (20, 'SEND_SURVEY', 'Send the satisfaction survey when a ticket is closed', 20, 'bool', NULL, 'true'),
  (21, 'SURVEY_MSG', 'Notification carrying the survey link', 21, 'lookup', 'notification', '5');
INSERT INTO lt_client_settings (setting_id, setting_value, client_id) SELECT ID, default_value, 1 FROM lt_settings ORDER BY ID;

-- Site customizations, theme and logo
INSERT INTO t_theme_element (ID, element_name, attribute_name, display_title, attribute_value, attribute_default_value, attribute_addl_tags) VALUES
  (1, 'body', 'background-color', 'Page background', '#ffffff', '#ffffff', ''),
  (2, 'body', 'color', 'Text colour', '#222222', '#222222', ''),
  (3, '.site-header', 'background-color', 'Header background', '#e8eef5', '#e8eef5', ''),
  (4, 'a', 'color', 'Link colour', '#1a5fa8', '#1a5fa8', '');
INSERT INTO t_customizations (ID, theme, analytics_code, support_url, password_expiry_days, max_search_results, support_email_id,
                              support_team_name, forum_name, copyright_info, add_register_link, default_client_id, email_admin_on_error,
                              display_custom_fields_to_client, default_ticket_rating_field, display_all_tickets_to_tech) VALUES
  (1, 'body{background-color:#ffffff;}body{color:#222222;}.site-header{background-color:#e8eef5;}a{color:#1a5fa8;}', NULL,
   'http://127.0.0.1:8080/', 30, 50, 'support@minozo.test', 'MinoZo Support', 'MinoZo Forums', 'MinoZo helpdesk', 0, 1, 0, 1,
   'How would you rate the handling of this ticket?', 1);
INSERT INTO lt_logo (ID, logo_file, file_desc, file_name, mimetype) VALUES
  (1, X'89504E470D0A1A0A0000000D49484452000000A0000000280802000000F64E66CF0000006A4944415478DAEDDB310D00201004C1D78139ECBD342A3A7A1C503E814CB20A6EEA8B31973E2E4C0058800558805502DC7AEAD10003060C58800558800558800103062CC0022CC0022CC0800103166001166001166001060C18B0000BB06E02CBBB50800558800558C7363FC4E597AD88072D0000000049454E44AE426082',
   'Placeholder logo', 'logo.png', 'image/png');

-- Admin menu: a row for every Admin controller (and the user, logo and licence pages), all with one plain icon
SET @icon = X'89504E470D0A1A0A0000000D4948445200000010000000100802000000909168360000001A4944415478DA63A820113000F109A2C1A886510D03AD81240000D1D01FDF3E7FEE620000000049454E44AE426082';
INSERT INTO lt_lookup_grp (ID, grp_name, grp_desc) VALUES
  (1, 'Tickets', 'Ticket lookups, custom fields, SLAs, escalation and assignment'),
  (2, 'Clients and people', 'Clients, projects, departments, groups and users'),
  (3, 'Calendar', 'Working hours, holidays and weekends'),
  (4, 'Notifications', 'Notification messages and preferences'),
  (5, 'Surveys', 'Survey options, questions and surveys'),
  (6, 'FAQ and forums', 'FAQ and forum categories'),
  (7, 'Site', 'Customization, logo, archiving and licence');
INSERT INTO lt_lookup_list (lookup_desc, area_name, controller_name, action_name, icon_name, icon_file, mimetype, grp_id) VALUES
  ('Statuses', 'Admin', 'IssueStatus', 'Index', 'icon.png', @icon, 'image/png', 1),
  ('Priorities', 'Admin', 'Priority', 'Index', 'icon.png', @icon, 'image/png', 1),
  ('Impacts', 'Admin', 'Impact', 'Index', 'icon.png', @icon, 'image/png', 1),
  ('Urgencies', 'Admin', 'Urgency', 'Index', 'icon.png', @icon, 'image/png', 1),
  ('Service types', 'Admin', 'ServiceType', 'Index', 'icon.png', @icon, 'image/png', 1),
  ('Categories', 'Admin', 'Category', 'Index', 'icon.png', @icon, 'image/png', 1),
  ('Resolution codes', 'Admin', 'ResolutionCode', 'Index', 'icon.png', @icon, 'image/png', 1),
  ('Custom fields', 'Admin', 'CustomField', 'Index', 'icon.png', @icon, 'image/png', 1),
  ('SLAs', 'Admin', 'SLA', 'Index', 'icon.png', @icon, 'image/png', 1),
  ('Escalation', 'Admin', 'Escalation', 'Index', 'icon.png', @icon, 'image/png', 1),
  ('Auto assignment', 'Admin', 'Assignment', 'Index', 'icon.png', @icon, 'image/png', 1),
  ('Clients', 'Admin', 'Client', 'Index', 'icon.png', @icon, 'image/png', 2),
  ('Projects', 'Admin', 'Project', 'Index', 'icon.png', @icon, 'image/png', 2),
  ('Departments', 'Admin', 'Department', 'Index', 'icon.png', @icon, 'image/png', 2),
  ('Personnel groups', 'Admin', 'PersonnelGroup', 'Index', 'icon.png', @icon, 'image/png', 2),
  ('Active Directory import', 'Admin', 'ActiveDirectory', 'Index', 'icon.png', @icon, 'image/png', 2),
  ('Users', 'UserMgt', 'User', 'Index', 'icon.png', @icon, 'image/png', 2),
  ('Roles', 'UserMgt', 'Role', 'Index', 'icon.png', @icon, 'image/png', 2),
  ('Working hours', 'Admin', 'Hours', 'Index', 'icon.png', @icon, 'image/png', 3),
  ('Holidays', 'Admin', 'Holiday', 'Index', 'icon.png', @icon, 'image/png', 3),
  ('Weekends', 'Admin', 'Weekend', 'Index', 'icon.png', @icon, 'image/png', 3),
  ('Notifications', 'Admin', 'Notification', 'Index', 'icon.png', @icon, 'image/png', 4),
  ('Notification preferences', 'Admin', 'NotifPreferences', 'Index', 'icon.png', @icon, 'image/png', 4),
  ('Survey options', 'Admin', 'SurveyOptions', 'Index', 'icon.png', @icon, 'image/png', 5),
  ('Survey questions', 'Admin', 'SurveyQuestions', 'Index', 'icon.png', @icon, 'image/png', 5),
  ('Surveys', 'Admin', 'Survey', 'Index', 'icon.png', @icon, 'image/png', 5),
  ('FAQ categories', 'Admin', 'FAQCategory', 'Index', 'icon.png', @icon, 'image/png', 6),
  ('Forum categories', 'Admin', 'ForumCategory', 'Index', 'icon.png', @icon, 'image/png', 6),
  ('Customize', 'Admin', 'Customize', 'Index', 'icon.png', @icon, 'image/png', 7),
  ('Archive preferences', 'Admin', 'ArchivePreferences', 'Index', 'icon.png', @icon, 'image/png', 7),
  ('Logo', '', 'Logo', 'Index', 'icon.png', @icon, 'image/png', 7),
  ('Licence', '', 'License', 'Register', 'icon.png', @icon, 'image/png', 7);

-- Dashboard widgets (report types double as chart types) per role; admins get the managers' set
INSERT INTO lt_report_type (ID, code_desc) VALUES (1, 'Grid'), (2, 'Pie'), (3, 'Bar'), (4, 'Column');
INSERT INTO lt_dashbrd_rpts (report_name, report_desc, report_type_id, tabular_report, default_report, role_name, ticket_type, method_name) VALUES
  ('My open tickets', 'Tickets assigned to me', 1, 1, 1, 'technician', 'Incident', 'AssignedTasks'),
  ('My tickets due today', 'My tickets due today', 1, 1, 1, 'technician', 'Incident', 'AssignedTasksDueToday'),
  ('My overdue tickets', 'My overdue tickets', 1, 1, 1, 'technician', 'Incident', 'AssignedTasksOverdue'),
  ('My open service requests', 'Service requests assigned to me', 1, 1, 0, 'technician', 'Service Request', 'AssignedTasks'),
  ('Unassigned tickets', 'Open tickets with no technician', 1, 1, 1, 'technician', 'Incident', 'UnassignedIssues'),
  ('Tickets by status', 'Ticket count per status', 2, 0, 1, 'technician', 'Incident', 'StatusCount'),
  ('Tickets by priority', 'Ticket count per priority', 3, 0, 0, 'technician', 'Incident', 'PriorityCount'),
  ('Open tickets', 'All open tickets', 1, 1, 1, 'manager', 'Incident', 'OpenIssues'),
  ('Overdue tickets', 'All overdue tickets', 1, 1, 1, 'manager', 'Incident', 'OverdueIssues'),
  ('Unassigned due today', 'Unassigned tickets due today', 1, 1, 1, 'manager', 'Incident', 'UnassignedDueToday'),
  ('Unassigned overdue', 'Unassigned overdue tickets', 1, 1, 0, 'manager', 'Incident', 'UnassignedDueOverdue'),
  ('Tickets by status', 'Ticket count per status', 2, 0, 1, 'manager', 'Incident', 'StatusCount'),
  ('Tickets by priority', 'Ticket count per priority', 3, 0, 1, 'manager', 'Incident', 'PriorityCount'),
  ('Open tickets by category', 'Open tickets per category', 2, 0, 1, 'manager', 'Incident', 'OpenIssuesByCategory'),
  ('Open tickets by urgency', 'Open tickets per urgency', 4, 0, 0, 'manager', 'Incident', 'OpenIssuesByUrgency'),
  ('Ticket summary', 'Open, closed, overdue, held and unassigned totals', 4, 0, 1, 'manager', 'Incident', 'SummaryReport');
INSERT INTO lt_dashbrd_rpts (report_name, report_desc, report_type_id, tabular_report, default_report, role_name, ticket_type, method_name)
  SELECT report_name, report_desc, report_type_id, tabular_report, default_report, 'admin', ticket_type, method_name
  FROM lt_dashbrd_rpts WHERE role_name = 'manager' ORDER BY ID;

-- Report catalogue: report_name is the download action and report_url_name the parameter form of
-- report_source (Reports/IssuesReport); param_name is the form's parameter
INSERT INTO t_report_groups (ID, grp_name, grp_desc, order_by) VALUES
  (1, 'Open tickets', 'Tickets not yet closed', 1), (2, 'Overdue tickets', 'Open tickets past their target date', 2),
  (3, 'Summaries', 'Totals per project or client', 3), (4, 'Resolution time', 'Average days to resolve', 4),
  (5, 'Activity', 'Tickets created, resolved, escalated and due', 5), (6, 'SLA compliance', 'Target against actual resolution', 6),
  (7, 'Ratings and surveys', 'Ticket and knowledge base ratings, survey answers, response times', 7);
INSERT INTO t_report_list (group_id, report_name, report_name_desc, report_url_name, report_source, report_link_name, userId,
                           report_type, active_yn, custom_report, is_public, param_name) VALUES
  (1, 'OpenIssuesByPriority', 'Open tickets by priority', 'IssuesByPriority', 'IssuesReport', 'Open tickets by priority', NULL, NULL, 1, 0, 1, 'priorityId'),
  (1, 'OpenIssuesByProject', 'Open tickets by project', 'IssuesByProject', 'IssuesReport', 'Open tickets by project', NULL, NULL, 1, 0, 1, 'projectId'),
  (1, 'OpenIssuesByClient', 'Open tickets by client', 'IssuesByClient', 'IssuesReport', 'Open tickets by client', NULL, NULL, 1, 0, 1, 'clientId'),
  (1, 'OpenIssuesByAssignee', 'Open tickets by assignee', 'IssuesByAssignee', 'IssuesReport', 'Open tickets by assignee', NULL, NULL, 1, 0, 1, 'assignedTo'),
  (2, 'OverdueIssuesByPriority', 'Overdue tickets by priority', 'IssuesByPriority', 'IssuesReport', 'Overdue tickets by priority', NULL, NULL, 1, 0, 1, 'priorityId'),
  (2, 'OverdueIssuesByProject', 'Overdue tickets by project', 'IssuesByProject', 'IssuesReport', 'Overdue tickets by project', NULL, NULL, 1, 0, 1, 'projectId'),
  (2, 'OverdueIssuesByClient', 'Overdue tickets by client', 'IssuesByClient', 'IssuesReport', 'Overdue tickets by client', NULL, NULL, 1, 0, 1, 'clientId'),
  (2, 'OverdueIssuesByAssignee', 'Overdue tickets by assignee', 'IssuesByAssignee', 'IssuesReport', 'Overdue tickets by assignee', NULL, NULL, 1, 0, 1, 'assignedTo'),
  (3, 'IssueSummaryByProject', 'Ticket summary by project', 'IssuesByProject', 'IssuesReport', 'Summary by project', NULL, NULL, 1, 0, 1, 'projectId'),
  (3, 'IssueSummaryByClient', 'Ticket summary by client', 'IssuesByClient', 'IssuesReport', 'Summary by client', NULL, NULL, 1, 0, 1, 'clientId'),
  (4, 'AverageDaysByPriority', 'Average days to resolve by priority', 'ReportTypeView', 'IssuesReport', 'Average days by priority', NULL, NULL, 1, 0, 1, NULL),
  (4, 'AverageDaysByProject', 'Average days to resolve by project', 'ReportTypeView', 'IssuesReport', 'Average days by project', NULL, NULL, 1, 0, 1, NULL),
  (4, 'AverageDaysByClient', 'Average days to resolve by client', 'ReportTypeView', 'IssuesReport', 'Average days by client', NULL, NULL, 1, 0, 1, NULL),
  (4, 'AverageDaysByAssignee', 'Average days to resolve by assignee', 'ReportTypeView', 'IssuesReport', 'Average days by assignee', NULL, NULL, 1, 0, 1, NULL),
  (5, 'TicketsCreatedThisWeek', 'Tickets created this week', 'ReportTypeView', 'IssuesReport', 'Created this week', NULL, NULL, 1, 0, 1, NULL),
  (5, 'TicketsResolvedThisWeek', 'Tickets resolved this week', 'ReportTypeView', 'IssuesReport', 'Resolved this week', NULL, NULL, 1, 0, 1, NULL),
  (5, 'TicketsEscalatedThisMonthByCategory', 'Tickets escalated this month by category', 'ReportTypeView', 'IssuesReport', 'Escalated by category', NULL, NULL, 1, 0, 1, NULL),
  (5, 'TicketsEscalatedThisMonthByPriority', 'Tickets escalated this month by priority', 'ReportTypeView', 'IssuesReport', 'Escalated by priority', NULL, NULL, 1, 0, 1, NULL),
  (5, 'TicketsDueToday', 'Tickets due today', 'ReportTypeView', 'IssuesReport', 'Due today', NULL, NULL, 1, 0, 1, NULL),
  (5, 'TicketsResolvedWithinSLA', 'Tickets resolved within their SLA', 'ReportTypeView', 'IssuesReport', 'Resolved within SLA', NULL, NULL, 1, 0, 1, NULL),
  (6, 'SLAComplianceByCategory', 'SLA compliance by category', 'SLAComplianceView', 'IssuesReport', 'SLA by category', NULL, NULL, 1, 0, 1, 'start_date,end_date'),
  (6, 'SLAComplianceByAssignee', 'SLA compliance by assignee', 'SLAComplianceView', 'IssuesReport', 'SLA by assignee', NULL, NULL, 1, 0, 1, 'start_date,end_date'),
  (6, 'SLAComplianceByPriority', 'SLA compliance by priority', 'SLAComplianceView', 'IssuesReport', 'SLA by priority', NULL, NULL, 1, 0, 1, 'start_date,end_date'),
  (7, 'SurveyReport', 'Survey answers', 'SLAComplianceView', 'IssuesReport', 'Survey answers', NULL, NULL, 1, 0, 1, 'start_date,end_date'),
  (7, 'AverageRatingsByAssignee', 'Average ticket rating by assignee', 'ReportTypeView', 'IssuesReport', 'Ratings by assignee', NULL, NULL, 1, 0, 1, NULL),
  (7, 'AverageRatingsByRequestor', 'Average ticket rating by requestor', 'ReportTypeView', 'IssuesReport', 'Ratings by requestor', NULL, NULL, 1, 0, 1, NULL),
  (7, 'AverageKBRatingsByCategory', 'Average knowledge base rating by category', 'ReportTypeView', 'IssuesReport', 'KB ratings by category', NULL, NULL, 1, 0, 1, NULL),
  (7, 'LowerTicketRatings', 'Tickets with low ratings', 'ReportTypeView', 'IssuesReport', 'Low ratings', NULL, NULL, 1, 0, 1, NULL),
  (7, 'AverageResponseTimeByAssignee', 'Average first response time by assignee', 'ReportTypeView', 'IssuesReport', 'Response time by assignee', NULL, NULL, 1, 0, 1, NULL),
  (7, 'AverageResponseTimeByRequestor', 'Average first response time by requestor', 'ReportTypeView', 'IssuesReport', 'Response time by requestor', NULL, NULL, 1, 0, 1, NULL);

-- Help texts (GetHelp returns the first whose code contains the asked code)
INSERT INTO lt_help (ID, help_code, help_text) VALUES
  (1, 'DASHBOARD', 'The dashboard shows the widgets chosen under Customize; remove one with its close button.'),
  (2, 'TICKET_CREATE', 'Give a short summary and a description; priority, impact and urgency default from the client''s settings.'),
  (3, 'TICKET_SEARCH', 'Search finds tickets whose summary or description holds the words entered.'),
  (4, 'KB_SEARCH', 'Search the knowledge base by words of the title, text or keywords; narrow it by category.'),
  (5, 'ADMIN_MENU', 'Each admin page lists its values in a grid; add or edit a row with the grid''s buttons.'),
  (6, 'USER_CREATE', 'A new user gets the client role unless other roles are chosen; the password is mailed to the user.');

-- An enabled survey with questions of each option type
INSERT INTO lt_survey (ID, survey_name, survey_text, enabled) VALUES
  (1, 'Customer satisfaction', 'Please tell us how we handled your ticket.', 1);
INSERT INTO lt_survey_questions (ID, question_text) VALUES
  (1, 'How satisfied are you with the resolution of your ticket?'),
  (2, 'What went well?'),
  (3, 'Anything else you would like to tell us?');
INSERT INTO lt_survey_options (ID, option_text, option_type_id) VALUES
  (1, 'Very satisfied', 1), (2, 'Satisfied', 1), (3, 'Neutral', 1), (4, 'Dissatisfied', 1),
  (5, 'Speed', 2), (6, 'Communication', 2), (7, 'Knowledge', 2), (8, 'Comments', 3);
INSERT INTO lt_survey_question_options (surveyQuestionId, surveyOptionsId) VALUES
  (1, 1), (1, 2), (1, 3), (1, 4), (2, 5), (2, 6), (2, 7), (3, 8);
INSERT INTO lt_survey_surveyQuestions (surveyId, surveyQuestionId) VALUES (1, 1), (1, 2), (1, 3);

-- Rows the ticket jobs use: auto-assignment of category 6 (Network) to tech (the manager listed but not available),
-- an escalation of high-priority tickets to the manager, a custom field per ticket type, and a template per ticket type
INSERT INTO t_auto_assign (ID, category_id, assignment_type_id, max_tickets, current_cycle_id, is_enabled) VALUES
  (1, 6, 1, 0, '00000000-0000-0000-0000-000000000001', 1);
INSERT INTO t_assign_details (parent_assign_id, technician_id, available, curr_cycle_id, no_of_tickets) VALUES
  (1, 2, 1, '00000000-0000-0000-0000-000000000000', 0), (1, 3, 0, '00000000-0000-0000-0000-000000000000', 0);
INSERT INTO t_escalation (escalation_name, enabled, client_id, project_id, priority_id, status, escalate_to_ID, is_escalate_before,
                          escalation_hrs, esc_duration_date, notif_id, esc_level) VALUES
  ('High to manager', 1, 1, NULL, 1, NULL, 3, 0, 4, 0, 4, 1);
INSERT INTO t_custom_fields (table_name, column_name, column_display_name, data_type, scale_length, `precision`, column_editor_type,
                             required, default_value, list_values, active) VALUES
  ('Incident', 'asset_tag', 'Asset tag', 'varchar', '50', 0, 'TextBox', 0, NULL, NULL, 1),
  ('Service Request', 'cost_centre', 'Cost centre', 'varchar', '50', 0, 'DropDownList', 0, NULL, 'CC100,CC200', 1);
INSERT INTO t_templates (template_name, template_summary, template_desc, status_id, priority_id, urgency_id, impact_id, category_id,
                         sub_category_id, service_type_id, assigned_to, ticket_type) VALUES
  ('Printer jam', 'Printer jammed', 'The printer reports a paper jam.', 1, 3, 3, 3, 1, 2, 1, NULL, 1),
  ('New laptop', 'New laptop request', 'Please provide a laptop.', 1, 2, 2, 2, 1, 4, 4, NULL, 2);

-- A forum and a FAQ category, so the Forums and FAQ pages have somewhere to ask and answer on a fresh start
INSERT INTO lt_forum_category (ID, forum_name, forum_desc) VALUES (1, 'General', 'Questions about anything else');
INSERT INTO t_faq_category (ID, category_desc) VALUES (1, 'General questions');
