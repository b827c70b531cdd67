-- MinoZo stored procedures for MariaDB, loaded after MinoZo.sql.
-- The web app calls them through Database.SqlQuery<T> / ExecuteSqlCommand as "CALL Name(@a, @b)".
-- Parameters are bound by position, in the order the callers pass them.
-- Result columns carry the names of the result class's properties; no NULL goes to a property that
-- cannot hold one. EF reads each column with the property's typed getter (GetInt32, GetBoolean, ...),
-- which MySql.Data converts, so a COUNT (BIGINT) fills an int and a comparison (INT) a bool.
-- A ticket is closed when its status reads "closed", held when it reads "hold"; every other ticket
-- is open. An id parameter of 0 means "all".

DELIMITER //

-- 1 when the date is neither a weekend day (lt_weekend: 1 = Monday .. 7 = Sunday) nor a holiday
DROP FUNCTION IF EXISTS is_work_day //
CREATE FUNCTION is_work_day(p_day DATE) RETURNS BOOLEAN READS SQL DATA
RETURN NOT EXISTS (SELECT 1 FROM lt_weekend WHERE weekendDay = WEEKDAY(p_day) + 1)
   AND NOT EXISTS (SELECT 1 FROM lt_holiday WHERE DATE(`date`) = p_day) //

-- Whether a dashboard report whose role_name lists roles (empty: everyone) is for the user
DROP FUNCTION IF EXISTS report_for_user //
CREATE FUNCTION report_for_user(p_userId INT, p_roles VARCHAR(100)) RETURNS BOOLEAN READS SQL DATA
RETURN COALESCE(p_roles, '') = ''
    OR EXISTS (SELECT 1 FROM webpages_UsersInRoles ur JOIN webpages_roles ro ON ro.roleid = ur.roleId
                WHERE ur.userId = p_userId AND FIND_IN_SET(ro.rolename, REPLACE(p_roles, ' ', ''))) //

-- Tickets with the names the reports print
CREATE OR REPLACE VIEW v_ticket AS
SELECT i.ID, i.issue_summary, tt.code_desc AS ticket_type,
       i.identified_by, idu.userName AS identified_by_name,
       COALESCE(i.identified_on, i.created_on) AS identified_on,
       i.target_resolution_date AS target_date,
       COALESCE(i.target_resolution_date, i.identified_on, i.created_on) AS target_resolution_date,
       i.actual_resolution_date, i.first_response_date,
       i.assigned_to, asu.userName AS assigned_name, i.assigned_date,
       i.category_id, c.code_desc AS category, i.urgency_id, u.code_desc AS urgency,
       i.client_id, cl.client_name, i.project_id, p.project_name,
       i.status_id, s.code_desc AS status, i.priority_id, pr.code_desc AS priority,
       i.total_raters, i.average_rating, i.escalation_level,
       (SELECT MAX(ip.commented_on) FROM t_issue_progress ip
         WHERE ip.issue_id = i.ID AND ip.comments LIKE 'Ticket escalated to level %') AS escalation_date,
       s.code_desc LIKE '%closed%' AS is_closed,
       s.code_desc LIKE '%hold%' AS is_held
FROM t_issues i
JOIN lt_ticket_type tt ON tt.ID = i.ticket_type
JOIN lt_status s ON s.ID = i.status_id
LEFT JOIN lt_priority pr ON pr.ID = i.priority_id
LEFT JOIN lt_category c ON c.ID = i.category_id
LEFT JOIN lt_urgency u ON u.ID = i.urgency_id
LEFT JOIN lt_client cl ON cl.ID = i.client_id
LEFT JOIN lt_project p ON p.ID = i.project_id
LEFT JOIN t_user idu ON idu.userId = i.identified_by
LEFT JOIN t_user asu ON asu.userId = i.assigned_to //

-- ============================== Tickets ==============================

-- Adds p_numberToAdd to the open-ticket count of the technician; takes one off the previous
-- assignee when p_oldTechId is a user (0 or -1: none).
DROP PROCEDURE IF EXISTS UpdateTicketsAssigned //
CREATE PROCEDURE UpdateTicketsAssigned(p_currTechID INT, p_numberToAdd INT, p_oldTechId INT)
BEGIN
  UPDATE t_assign_details SET no_of_tickets = GREATEST(no_of_tickets + p_numberToAdd, 0)
   WHERE technician_id = p_currTechID;
  IF p_oldTechId > 0 AND p_oldTechId <> p_currTechID THEN
    UPDATE t_assign_details SET no_of_tickets = GREATEST(no_of_tickets - 1, 0)
     WHERE technician_id = p_oldTechId;
  END IF;
END //

-- Round robin over the enabled assignment of the ticket's category: the next available technician
-- not yet served in the current cycle and below max_tickets (0: no limit); when all are served a
-- new cycle starts. Assigns the ticket and returns one row: the technician's e-mail (NULL when no
-- one was assigned) and the client's NOTIF_ASSIGN_TECH notification text.
DROP PROCEDURE IF EXISTS AutoAssignTicket //
CREATE PROCEDURE AutoAssignTicket(p_ticketID INT, p_categoryID INT)
BEGIN
  DECLARE v_assign, v_detail, v_tech, v_client INT;
  DECLARE v_cycle, v_served VARCHAR(36);
  DECLARE v_email, v_subject, v_body LONGTEXT;

  SELECT a.ID, a.current_cycle_id, d.ID, d.technician_id, d.curr_cycle_id, u.email, i.client_id
    INTO v_assign, v_cycle, v_detail, v_tech, v_served, v_email, v_client
    FROM t_issues i
    JOIN t_auto_assign a ON a.category_id = i.category_id AND a.is_enabled
    JOIN t_assign_details d ON d.parent_assign_id = a.ID AND d.available
    JOIN t_user u ON u.userId = d.technician_id AND u.available
   WHERE i.ID = p_ticketID AND i.category_id = p_categoryID AND i.assigned_to IS NULL
     AND (a.max_tickets <= 0 OR d.no_of_tickets < a.max_tickets)
   ORDER BY d.curr_cycle_id = a.current_cycle_id, d.ID
   LIMIT 1;

  IF v_tech IS NOT NULL THEN
    IF v_served = v_cycle THEN
      SET v_cycle = UUID();
      UPDATE t_auto_assign SET current_cycle_id = v_cycle WHERE ID = v_assign;
    END IF;
    UPDATE t_assign_details SET curr_cycle_id = v_cycle WHERE ID = v_detail;
    CALL UpdateTicketsAssigned(v_tech, 1, 0);
    UPDATE t_issues SET assigned_to = v_tech, assigned_date = NOW() WHERE ID = p_ticketID;

    SELECT n.summary, n.detail INTO v_subject, v_body
      FROM lt_client_settings cs
      JOIN lt_settings s ON s.ID = cs.setting_id AND s.code_name = 'NOTIF_ASSIGN_TECH'
      JOIN t_notification n ON n.ID = cs.setting_value
     WHERE cs.client_id = v_client
     LIMIT 1;
    SET v_subject = COALESCE(v_subject, 'Ticket $ticketID has been assigned to you');
    SET v_body = COALESCE(v_body, 'Ticket $ticketID: $ticketSummary has been assigned to you.\r\n$link');
  END IF;

  SELECT v_email AS techEmail, v_subject AS subject, v_body AS body;
END //

-- Switches the ticket to the "Service Request" type and notes it in the ticket's history.
DROP PROCEDURE IF EXISTS ConvertIncidentToSR //
CREATE PROCEDURE ConvertIncidentToSR(p_issueId INT, p_username VARCHAR(100))
BEGIN
  UPDATE t_issues
     SET ticket_type = (SELECT ID FROM lt_ticket_type WHERE code_desc = 'Service Request' LIMIT 1),
         modified_on = NOW(),
         modified_by = COALESCE((SELECT userId FROM t_user WHERE userName = p_username LIMIT 1), modified_by),
         history_info = CONCAT(COALESCE(history_info, ''), '\n Comment added by System on : ',
                               DATE_FORMAT(NOW(), '%c/%e/%Y %l:%i %p'),
                               ' \n Ticket converted to a Service Request by ', p_username)
   WHERE ID = p_issueId
     AND EXISTS (SELECT 1 FROM lt_ticket_type WHERE code_desc = 'Service Request');
END //

-- Applies the next escalation level whose rule (t_escalation: enabled, client, priority, and
-- project and status when set) matches the ticket: raises escalation_level, reassigns the ticket to
-- escalate_to_ID, and records it in the history and the progress notes.
DROP PROCEDURE IF EXISTS EscalateIssueById //
CREATE PROCEDURE EscalateIssueById(p_issueId INT, p_currUser VARCHAR(100))
BEGIN
  DECLARE v_level, v_to, v_old, v_user INT;
  DECLARE v_to_name VARCHAR(100);
  DECLARE v_note TEXT;

  SELECT e.esc_level, e.escalate_to_ID, i.assigned_to INTO v_level, v_to, v_old
    FROM t_issues i
    JOIN t_escalation e ON e.enabled AND e.client_id = i.client_id AND e.priority_id = i.priority_id
     AND (e.project_id IS NULL OR e.project_id = i.project_id)
     AND (e.status IS NULL OR e.status = i.status_id)
     AND e.esc_level > COALESCE(i.escalation_level, 0)
   WHERE i.ID = p_issueId
   ORDER BY e.esc_level, (e.project_id IS NOT NULL) + (e.status IS NOT NULL) DESC, e.ID
   LIMIT 1;

  IF v_level IS NOT NULL THEN
    SELECT userName INTO v_to_name FROM t_user WHERE userId = v_to;
    SELECT userId INTO v_user FROM t_user WHERE userName = p_currUser LIMIT 1;
    SET v_note = CONCAT('Ticket escalated to level ', v_level, ' and assigned to ', COALESCE(v_to_name, ''));
    UPDATE t_issues
       SET escalation_level = v_level, assigned_to = v_to, assigned_date = NOW(),
           modified_on = NOW(), modified_by = COALESCE(v_user, modified_by),
           history_info = CONCAT(COALESCE(history_info, ''), '\n Comment added by System on : ',
                                 DATE_FORMAT(NOW(), '%c/%e/%Y %l:%i %p'),
                                 ' \n ', v_note, ' by ', p_currUser)
     WHERE ID = p_issueId;
    INSERT INTO t_issue_progress (comments, issue_id, comment_by_userid, comment_by_username, commented_on)
    VALUES (v_note, p_issueId, v_user, p_currUser, NOW());
    IF v_old IS NULL OR v_old <> v_to THEN
      CALL UpdateTicketsAssigned(v_to, 1, COALESCE(v_old, 0));
    END IF;
  END IF;
END //

-- Unlinks the parent from each listed ticket, in whichever direction the link was made.
DROP PROCEDURE IF EXISTS Delete_Related_issues //
CREATE PROCEDURE Delete_Related_issues(p_parent_id INT, p_relList TEXT, p_delimiter VARCHAR(10))
BEGIN
  DECLARE v_list TEXT DEFAULT REPLACE(REPLACE(p_relList, ' ', ''), COALESCE(NULLIF(p_delimiter, ''), ','), ',');
  DELETE FROM t_related_issues
   WHERE (parent_issue_id = p_parent_id AND FIND_IN_SET(related_issue_id, v_list))
      OR (related_issue_id = p_parent_id AND FIND_IN_SET(parent_issue_id, v_list));
END //

-- The active custom fields of a ticket type with the ticket's values (none for ticket 0, a new one).
DROP PROCEDURE IF EXISTS GetCustomFieldsAndData //
CREATE PROCEDURE GetCustomFieldsAndData(p_tableName VARCHAR(100), p_columnId INT)
BEGIN
  SELECT d.data_value AS data, f.column_name AS field, f.column_display_name AS displayName,
         f.data_type AS dataType, f.scale_length AS scaleLength, COALESCE(f.`precision`, 0) AS `precision`,
         COALESCE(f.column_editor_type, '') AS editor, COALESCE(f.required, 0) AS required,
         f.default_value AS defaultValue, f.list_values AS lists
    FROM t_custom_fields f
    LEFT JOIN t_custom_field_data d ON d.column_id = f.ID AND d.ref_table_id = p_columnId
   WHERE f.table_name = p_tableName AND f.active
   ORDER BY f.ID;
END //

-- The e-mail addresses of the listed user ids ("1,2,3"), joined with ";" (NULL when none).
DROP PROCEDURE IF EXISTS GetNotifyEmailIds //
CREATE PROCEDURE GetNotifyEmailIds(p_techList TEXT)
BEGIN
  SELECT GROUP_CONCAT(email ORDER BY userId SEPARATOR ';') AS emails
    FROM t_user
   WHERE FIND_IN_SET(userId, REPLACE(p_techList, ' ', '')) AND email <> '';
END //

-- The target date of the most specific SLA (client and priority, and project, urgency, category and
-- sub-category where the SLA sets them; 0 = unset): sla_period minutes (type 0) or hours (1) of
-- working time (lt_working_hours on work days; all the time when none is set), work days (2) or
-- months (3, moved on to a work day). No row when no SLA matches.
DROP PROCEDURE IF EXISTS GetSLATargetDate //
CREATE PROCEDURE GetSLATargetDate(p_clientId INT, p_priorityId INT, p_projectId INT, p_urgencyId INT,
                                  p_categoryId INT, p_subCategoryId INT, p_identifiedDate DATETIME)
BEGIN
  DECLARE v_type, v_period, v_avail INT;
  DECLARE v_guard INT DEFAULT 0;
  DECLARE v_start, v_end TIME;
  DECLARE v_date DATETIME DEFAULT p_identifiedDate;

  SELECT sla_period_type, sla_period INTO v_type, v_period
    FROM t_sla
   WHERE client_id = p_clientId AND priority_id = p_priorityId
     AND (project_id IS NULL OR project_id = p_projectId)
     AND (urgency_id IS NULL OR urgency_id = p_urgencyId)
     AND (category_id IS NULL OR category_id = p_categoryId)
     AND (Subcategory_id IS NULL OR Subcategory_id = p_subCategoryId)
   ORDER BY (project_id IS NOT NULL) + (urgency_id IS NOT NULL) + (category_id IS NOT NULL)
            + (Subcategory_id IS NOT NULL) DESC, ID
   LIMIT 1;

  IF v_type IS NOT NULL THEN
    IF v_type = 3 THEN
      SET v_date = v_date + INTERVAL v_period MONTH;
      WHILE NOT is_work_day(DATE(v_date)) AND v_guard < 366 DO
        SET v_date = v_date + INTERVAL 1 DAY, v_guard = v_guard + 1;
      END WHILE;
    ELSEIF v_type = 2 THEN
      WHILE v_period > 0 AND v_guard < 3660 DO
        SET v_date = v_date + INTERVAL 1 DAY, v_guard = v_guard + 1;
        IF is_work_day(DATE(v_date)) THEN SET v_period = v_period - 1; END IF;
      END WHILE;
    ELSE
      SET v_period = v_period * IF(v_type = 1, 60, 1);
      SELECT MIN(startTime), MAX(endTime) INTO v_start, v_end FROM lt_working_hours;
      IF v_start IS NULL OR v_end <= v_start THEN
        SET v_date = v_date + INTERVAL v_period MINUTE;
      ELSE
        WHILE v_period > 0 AND v_guard < 100000 DO
          SET v_guard = v_guard + 1;
          IF NOT is_work_day(DATE(v_date)) OR TIME(v_date) >= v_end THEN
            SET v_date = TIMESTAMP(DATE(v_date) + INTERVAL 1 DAY, v_start);
          ELSEIF TIME(v_date) < v_start THEN
            SET v_date = TIMESTAMP(DATE(v_date), v_start);
          ELSE
            SET v_avail = TIMESTAMPDIFF(MINUTE, v_date, TIMESTAMP(DATE(v_date), v_end));
            IF v_period <= v_avail THEN
              SET v_date = v_date + INTERVAL v_period MINUTE, v_period = 0;
            ELSE
              SET v_period = v_period - v_avail, v_date = TIMESTAMP(DATE(v_date) + INTERVAL 1 DAY, v_start);
            END IF;
          END IF;
        END WHILE;
      END IF;
    END IF;
  END IF;
  SELECT v_date AS targetDate FROM DUAL WHERE v_type IS NOT NULL;
END //

-- ============================== Admin ==============================

-- Creates (p_id 0) or updates an auto-assignment and makes its technicians the listed user ids
-- ("1, 2, 3"); a technician added to it starts with their count of open tickets.
DROP PROCEDURE IF EXISTS CreateUpdateAssignment //
CREATE PROCEDURE CreateUpdateAssignment(p_id INT, p_categoryId INT, p_assignmentTypeId INT, p_maxTickets INT,
                                        p_enabled BOOLEAN, p_techIdList TEXT)
BEGIN
  DECLARE v_list TEXT DEFAULT REPLACE(COALESCE(p_techIdList, ''), ' ', '');
  IF p_id = 0 THEN
    INSERT INTO t_auto_assign (category_id, assignment_type_id, max_tickets, current_cycle_id, is_enabled)
    VALUES (p_categoryId, p_assignmentTypeId, p_maxTickets, UUID(), p_enabled);
    SET p_id = LAST_INSERT_ID();
  ELSE
    UPDATE t_auto_assign
       SET category_id = p_categoryId, assignment_type_id = p_assignmentTypeId,
           max_tickets = p_maxTickets, is_enabled = p_enabled
     WHERE ID = p_id;
  END IF;
  DELETE FROM t_assign_details WHERE parent_assign_id = p_id AND NOT FIND_IN_SET(technician_id, v_list);
  INSERT INTO t_assign_details (parent_assign_id, technician_id, available, curr_cycle_id, no_of_tickets)
  SELECT p_id, u.userId, 1, '00000000-0000-0000-0000-000000000000',
         (SELECT COUNT(*) FROM v_ticket t WHERE t.assigned_to = u.userId AND NOT t.is_closed)
    FROM t_user u
   WHERE FIND_IN_SET(u.userId, v_list)
     AND NOT EXISTS (SELECT 1 FROM t_assign_details d WHERE d.parent_assign_id = p_id AND d.technician_id = u.userId);
END //

-- Every technician and manager, with their roles and whether the assignment already holds them.
DROP PROCEDURE IF EXISTS GetTechniciansManagersAndRoles //
CREATE PROCEDURE GetTechniciansManagersAndRoles(p_assign_id INT)
BEGIN
  SELECT u.userId AS userid, u.userName AS username,
         MAX(r.rolename = 'technician') AS isTech,
         MAX(r.rolename = 'manager') AS isManager,
         EXISTS (SELECT 1 FROM t_assign_details d
                  WHERE d.parent_assign_id = p_assign_id AND d.technician_id = u.userId) AS selected,
         0 AS isAllManager, 0 AS isAllTech
    FROM t_user u
    JOIN webpages_UsersInRoles ur ON ur.userId = u.userId
    JOIN webpages_roles r ON r.roleid = ur.roleId AND r.rolename IN ('technician', 'manager')
   GROUP BY u.userId, u.userName
   ORDER BY u.userName;
END //

-- Every setting with the client's value (the default where the client has none). The client's
-- missing rows are added first, so that each setting can be saved.
DROP PROCEDURE IF EXISTS GetClientSettings //
CREATE PROCEDURE GetClientSettings(p_clientId INT)
BEGIN
  INSERT INTO lt_client_settings (setting_id, setting_value, client_id)
  SELECT s.ID, COALESCE(s.default_value, IF(s.setting_type = 'bool', 'false', NULL)), c.ID
    FROM lt_settings s JOIN lt_client c ON c.ID = p_clientId
   WHERE NOT EXISTS (SELECT 1 FROM lt_client_settings cs WHERE cs.client_id = c.ID AND cs.setting_id = s.ID);

  SELECT p_clientId AS clientId, COALESCE(cs.ID, 0) AS clientSettingsId, s.ID AS settingsId,
         s.code_desc AS codeDesc, s.setting_type AS settingType,
         COALESCE(cs.setting_value, s.default_value, IF(s.setting_type = 'bool', 'false', NULL)) AS settingValue,
         s.lookup_table_name AS lookupName,
         COALESCE(cs.setting_value, s.default_value, '') = 'true' AS boolValue
    FROM lt_settings s
    LEFT JOIN lt_client_settings cs ON cs.setting_id = s.ID AND cs.client_id = p_clientId
   GROUP BY s.ID
   ORDER BY s.display_order, s.ID;
END //

-- The number of users who are technicians or managers (the licence counts them).
DROP PROCEDURE IF EXISTS GetTechnicianCount //
CREATE PROCEDURE GetTechnicianCount()
BEGIN
  SELECT COUNT(DISTINCT ur.userId) AS technicianCount
    FROM webpages_UsersInRoles ur
    JOIN webpages_roles r ON r.roleid = ur.roleId AND r.rolename IN ('technician', 'manager');
END //

-- The technicians and managers, whom tickets are assigned to.
DROP PROCEDURE IF EXISTS GetAllTechnicians //
CREATE PROCEDURE GetAllTechnicians()
BEGIN
  SELECT DISTINCT u.userId, u.userName
    FROM t_user u
    JOIN webpages_UsersInRoles ur ON ur.userId = u.userId
    JOIN webpages_roles r ON r.roleid = ur.roleId AND r.rolename IN ('technician', 'manager')
   ORDER BY u.userName;
END //

-- ============================== Dashboards ==============================

-- The dashboard reports for the user's roles (lt_dashbrd_rpts.role_name: a role, a list of roles,
-- or empty for all) with the user's choices (t_user_dashboard_reports; ID 0 where none is saved,
-- then the report's own type and default_report apply). p_displayed = 1: only those displayed.
DROP PROCEDURE IF EXISTS DashboardReports //
CREATE PROCEDURE DashboardReports(p_username VARCHAR(100), p_displayed BOOLEAN)
BEGIN
  SELECT COALESCE(ud.ID, 0) AS ID, u.userId, r.ID AS reportId,
         COALESCE(ud.report_type_id, r.report_type_id) AS reportTypeId, rt.code_desc AS reportTypeName,
         r.tabular_report AS tabularReport, r.report_name AS reportName, r.report_desc AS reportDesc,
         COALESCE(ud.displayed, r.default_report) AS displayed,
         r.ticket_type AS ticketType, r.method_name AS methodName
    FROM t_user u
    JOIN lt_dashbrd_rpts r ON report_for_user(u.userId, r.role_name)
    LEFT JOIN t_user_dashboard_reports ud
      ON ud.ID = (SELECT MAX(x.ID) FROM t_user_dashboard_reports x WHERE x.userid = u.userId AND x.report_id = r.ID)
    LEFT JOIN lt_report_type rt ON rt.ID = COALESCE(ud.report_type_id, r.report_type_id)
   WHERE u.userName = p_username
     AND (NOT p_displayed OR COALESCE(ud.displayed, r.default_report))
   ORDER BY r.ID;
END //

DROP PROCEDURE IF EXISTS GetDashboardReportDetails //
CREATE PROCEDURE GetDashboardReportDetails(p_username VARCHAR(100))
BEGIN
  CALL DashboardReports(p_username, 1);
END //

DROP PROCEDURE IF EXISTS GetUserDashboardOptions //
CREATE PROCEDURE GetUserDashboardOptions(p_username VARCHAR(100))
BEGIN
  CALL DashboardReports(p_username, 0);
END //

-- Hides a report (by name or method name) from the user's dashboard.
DROP PROCEDURE IF EXISTS SetUserDashboardReportDisplay //
CREATE PROCEDURE SetUserDashboardReportDisplay(p_username VARCHAR(100), p_reportName VARCHAR(200))
BEGIN
  UPDATE t_user_dashboard_reports ud
    JOIN t_user u ON u.userId = ud.userid
    JOIN lt_dashbrd_rpts r ON r.ID = ud.report_id
     SET ud.displayed = 0
   WHERE u.userName = p_username AND (r.report_name = p_reportName OR r.method_name = p_reportName);
  INSERT INTO t_user_dashboard_reports (userid, report_id, report_type_id, displayed)
  SELECT u.userId, r.ID, r.report_type_id, 0
    FROM t_user u JOIN lt_dashbrd_rpts r ON r.report_name = p_reportName OR r.method_name = p_reportName
   WHERE u.userName = p_username
     AND report_for_user(u.userId, r.role_name)
     AND NOT EXISTS (SELECT 1 FROM t_user_dashboard_reports x WHERE x.userid = u.userId AND x.report_id = r.ID);
END //

-- Open tickets of a type for the dashboard grids. p_username: the assignee (NULL: anyone);
-- p_unassigned: only tickets with no assignee; p_due: 'today' (target today), 'overdue' (target
-- passed) or NULL.
DROP PROCEDURE IF EXISTS DashboardGrid //
CREATE PROCEDURE DashboardGrid(p_ticketType VARCHAR(50), p_username VARCHAR(100), p_unassigned BOOLEAN, p_due VARCHAR(10))
BEGIN
  SELECT t.ID, t.issue_summary AS issueSummary, t.assigned_name AS assignedTo, t.identified_on AS identifiedDate,
         t.status, t.status_id AS statusId, t.target_resolution_date AS targetResolutionDate, t.ticket_type AS ticketType
    FROM v_ticket t
   WHERE t.ticket_type = p_ticketType AND NOT t.is_closed
     AND (p_username IS NULL OR t.assigned_name = p_username)
     AND (NOT p_unassigned OR t.assigned_to IS NULL)
     AND (p_due IS NULL OR (p_due = 'today' AND DATE(t.target_date) = CURDATE())
                        OR (p_due = 'overdue' AND t.target_date < NOW()))
   ORDER BY t.target_resolution_date, t.ID;
END //

DROP PROCEDURE IF EXISTS GetOverdueIssues //
CREATE PROCEDURE GetOverdueIssues(p_ticketType VARCHAR(50), p_username VARCHAR(100))
BEGIN
  CALL DashboardGrid(p_ticketType, p_username, 0, 'overdue');
END //

DROP PROCEDURE IF EXISTS GetOpenIssues //
CREATE PROCEDURE GetOpenIssues(p_ticketType VARCHAR(50), p_username VARCHAR(100))
BEGIN
  CALL DashboardGrid(p_ticketType, p_username, 0, NULL);
END //

DROP PROCEDURE IF EXISTS GetUnassignedIssues //
CREATE PROCEDURE GetUnassignedIssues(p_ticketType VARCHAR(50))
BEGIN
  CALL DashboardGrid(p_ticketType, NULL, 1, NULL);
END //

DROP PROCEDURE IF EXISTS GetListOfAssignedTasks //
CREATE PROCEDURE GetListOfAssignedTasks(p_username VARCHAR(100), p_ticketType VARCHAR(50))
BEGIN
  CALL DashboardGrid(p_ticketType, COALESCE(p_username, ''), 0, NULL);
END //

DROP PROCEDURE IF EXISTS GetListOfAssignedTasksDueToday //
CREATE PROCEDURE GetListOfAssignedTasksDueToday(p_username VARCHAR(100), p_ticketType VARCHAR(50))
BEGIN
  CALL DashboardGrid(p_ticketType, COALESCE(p_username, ''), 0, 'today');
END //

DROP PROCEDURE IF EXISTS GetListOfAssignedTasksOverdue //
CREATE PROCEDURE GetListOfAssignedTasksOverdue(p_username VARCHAR(100), p_ticketType VARCHAR(50))
BEGIN
  CALL DashboardGrid(p_ticketType, COALESCE(p_username, ''), 0, 'overdue');
END //

DROP PROCEDURE IF EXISTS GetUnAssignedTasksDueToday //
CREATE PROCEDURE GetUnAssignedTasksDueToday(p_ticketType VARCHAR(50))
BEGIN
  CALL DashboardGrid(p_ticketType, NULL, 1, 'today');
END //

DROP PROCEDURE IF EXISTS GetUnAssignedTasksOverdue //
CREATE PROCEDURE GetUnAssignedTasksOverdue(p_ticketType VARCHAR(50))
BEGIN
  CALL DashboardGrid(p_ticketType, NULL, 1, 'overdue');
END //

-- Tickets of a type counted by status or priority (all tickets), or by category or urgency (open ones).
DROP PROCEDURE IF EXISTS ChartCount //
CREATE PROCEDURE ChartCount(p_ticketType VARCHAR(50), p_by VARCHAR(10))
BEGIN
  SELECT CASE p_by WHEN 'status' THEN t.status WHEN 'priority' THEN t.priority
                   WHEN 'category' THEN COALESCE(t.category, 'None') ELSE COALESCE(t.urgency, 'None') END AS x_axis,
         COUNT(*) AS y_axis
    FROM v_ticket t
   WHERE t.ticket_type = p_ticketType AND (p_by IN ('status', 'priority') OR NOT t.is_closed)
   GROUP BY x_axis
   ORDER BY MIN(CASE p_by WHEN 'status' THEN t.status_id WHEN 'priority' THEN t.priority_id
                          WHEN 'category' THEN t.category_id ELSE t.urgency_id END), x_axis;
END //

DROP PROCEDURE IF EXISTS GetStatuswiseCount //
CREATE PROCEDURE GetStatuswiseCount(p_ticketType VARCHAR(50))
BEGIN
  CALL ChartCount(p_ticketType, 'status');
END //

DROP PROCEDURE IF EXISTS GetPrioritywiseCount //
CREATE PROCEDURE GetPrioritywiseCount(p_ticketType VARCHAR(50))
BEGIN
  CALL ChartCount(p_ticketType, 'priority');
END //

DROP PROCEDURE IF EXISTS GetOpenIssueCountsByCategory //
CREATE PROCEDURE GetOpenIssueCountsByCategory(p_ticketType VARCHAR(50))
BEGIN
  CALL ChartCount(p_ticketType, 'category');
END //

DROP PROCEDURE IF EXISTS GetOpenIssueCountsByUrgency //
CREATE PROCEDURE GetOpenIssueCountsByUrgency(p_ticketType VARCHAR(50))
BEGIN
  CALL ChartCount(p_ticketType, 'urgency');
END //

-- Ticket totals of a type: always one row for all tickets (p_by 'all') or for those the user
-- identified ('user', p_id = the user); a row per project or client ('project', 'client'; p_id 0 = each).
DROP PROCEDURE IF EXISTS IssueSummary //
CREATE PROCEDURE IssueSummary(p_ticketType VARCHAR(50), p_by VARCHAR(10), p_id INT)
BEGIN
  SELECT CASE p_by WHEN 'project' THEN MIN(t.project_name) WHEN 'client' THEN MIN(t.client_name)
                   WHEN 'user' THEN (SELECT userName FROM t_user WHERE userId = p_id) ELSE p_ticketType END AS grp_name,
         COUNT(t.ID) AS total_issues,
         COALESCE(SUM(NOT t.is_closed), 0) AS total_open,
         COALESCE(SUM(NOT t.is_closed AND t.target_date < NOW()), 0) AS total_overdue,
         COALESCE(SUM(NOT t.is_closed AND t.assigned_to IS NULL), 0) AS total_unassigned,
         COALESCE(SUM(t.is_held), 0) AS total_held,
         COALESCE(SUM(t.is_closed), 0) AS total_closed
    FROM (SELECT 1 AS one) x
    LEFT JOIN v_ticket t
      ON t.ticket_type = p_ticketType
     AND CASE p_by WHEN 'project' THEN t.project_id IS NOT NULL AND (p_id = 0 OR t.project_id = p_id)
                   WHEN 'client' THEN p_id = 0 OR t.client_id = p_id
                   WHEN 'user' THEN t.identified_by = p_id ELSE 1 END
   GROUP BY CASE p_by WHEN 'project' THEN t.project_id WHEN 'client' THEN t.client_id ELSE 0 END
  HAVING p_by IN ('all', 'user') OR COUNT(t.ID) > 0
   ORDER BY grp_name;
END //

DROP PROCEDURE IF EXISTS GetIssueSummary //
CREATE PROCEDURE GetIssueSummary(p_ticketType VARCHAR(50))
BEGIN
  CALL IssueSummary(p_ticketType, 'all', 0);
END //

DROP PROCEDURE IF EXISTS GetIssueSummaryForUser //
CREATE PROCEDURE GetIssueSummaryForUser(p_userId INT, p_ticketType VARCHAR(50))
BEGIN
  CALL IssueSummary(p_ticketType, 'user', p_userId);
END //

-- ============================== Reports ==============================

DROP PROCEDURE IF EXISTS GetIssueSummaryByProject //
CREATE PROCEDURE GetIssueSummaryByProject(p_ticketType VARCHAR(50), p_projectId INT)
BEGIN
  CALL IssueSummary(p_ticketType, 'project', p_projectId);
END //

DROP PROCEDURE IF EXISTS GetIssueSummaryByClient //
CREATE PROCEDURE GetIssueSummaryByClient(p_ticketType VARCHAR(50), p_clientId INT)
BEGIN
  CALL IssueSummary(p_ticketType, 'client', p_clientId);
END //

-- Open (or overdue) tickets of a type with one priority, project, client or assignee (p_id 0: any),
-- ordered by that.
DROP PROCEDURE IF EXISTS IssueReport //
CREATE PROCEDURE IssueReport(p_ticketType VARCHAR(50), p_by VARCHAR(10), p_id INT, p_overdue BOOLEAN)
BEGIN
  SELECT t.ID, t.issue_summary, t.client_name, t.assigned_name AS assignedTo, t.assigned_date,
         t.target_resolution_date, t.status, t.priority, t.project_name AS project
    FROM v_ticket t
   WHERE t.ticket_type = p_ticketType AND NOT t.is_closed
     AND (NOT p_overdue OR t.target_date < NOW())
     AND (p_id = 0 OR p_id = CASE p_by WHEN 'priority' THEN t.priority_id WHEN 'project' THEN t.project_id
                                       WHEN 'client' THEN t.client_id ELSE t.assigned_to END)
   ORDER BY CASE p_by WHEN 'priority' THEN t.priority WHEN 'project' THEN t.project_name
                      WHEN 'client' THEN t.client_name ELSE t.assigned_name END, t.ID;
END //

DROP PROCEDURE IF EXISTS GetOpenIssuesByPriority //
CREATE PROCEDURE GetOpenIssuesByPriority(p_ticketType VARCHAR(50), p_priorityId INT)
BEGIN
  CALL IssueReport(p_ticketType, 'priority', p_priorityId, 0);
END //

DROP PROCEDURE IF EXISTS GetOpenIssuesByProject //
CREATE PROCEDURE GetOpenIssuesByProject(p_ticketType VARCHAR(50), p_projectId INT)
BEGIN
  CALL IssueReport(p_ticketType, 'project', p_projectId, 0);
END //

DROP PROCEDURE IF EXISTS GetOpenIssuesByClient //
CREATE PROCEDURE GetOpenIssuesByClient(p_ticketType VARCHAR(50), p_clientId INT)
BEGIN
  CALL IssueReport(p_ticketType, 'client', p_clientId, 0);
END //

DROP PROCEDURE IF EXISTS GetOpenIssuesByAssignee //
CREATE PROCEDURE GetOpenIssuesByAssignee(p_ticketType VARCHAR(50), p_assignedTo INT)
BEGIN
  CALL IssueReport(p_ticketType, 'assignee', p_assignedTo, 0);
END //

DROP PROCEDURE IF EXISTS GetOverdueIssuesByPriority //
CREATE PROCEDURE GetOverdueIssuesByPriority(p_ticketType VARCHAR(50), p_priorityId INT)
BEGIN
  CALL IssueReport(p_ticketType, 'priority', p_priorityId, 1);
END //

DROP PROCEDURE IF EXISTS GetOverdueIssuesByProject //
CREATE PROCEDURE GetOverdueIssuesByProject(p_ticketType VARCHAR(50), p_projectId INT)
BEGIN
  CALL IssueReport(p_ticketType, 'project', p_projectId, 1);
END //

DROP PROCEDURE IF EXISTS GetOverdueIssuesByClient //
CREATE PROCEDURE GetOverdueIssuesByClient(p_ticketType VARCHAR(50), p_clientId INT)
BEGIN
  CALL IssueReport(p_ticketType, 'client', p_clientId, 1);
END //

DROP PROCEDURE IF EXISTS GetOverdueIssuesByAssignee //
CREATE PROCEDURE GetOverdueIssuesByAssignee(p_ticketType VARCHAR(50), p_assignedTo INT)
BEGIN
  CALL IssueReport(p_ticketType, 'assignee', p_assignedTo, 1);
END //

-- Average whole days from identified to resolved, for resolved tickets of a type, per priority,
-- project, client or assignee (average_type), broken down by project for priorities and by
-- priority for the others (breakdown_type).
DROP PROCEDURE IF EXISTS AverageDaysToResolve //
CREATE PROCEDURE AverageDaysToResolve(p_ticketType VARCHAR(50), p_by VARCHAR(10))
BEGIN
  SELECT ROUND(AVG(DATEDIFF(t.actual_resolution_date, t.identified_on))) AS average_days,
         CASE p_by WHEN 'priority' THEN t.priority WHEN 'project' THEN COALESCE(t.project_name, 'None')
                   WHEN 'client' THEN t.client_name ELSE COALESCE(t.assigned_name, 'None') END AS average_type,
         CASE p_by WHEN 'priority' THEN COALESCE(t.project_name, 'None') ELSE t.priority END AS breakdown_type
    FROM v_ticket t
   WHERE t.ticket_type = p_ticketType AND t.actual_resolution_date IS NOT NULL
   GROUP BY average_type, breakdown_type
   ORDER BY average_type, breakdown_type;
END //

DROP PROCEDURE IF EXISTS GetAverageDaysToResolveByPriority //
CREATE PROCEDURE GetAverageDaysToResolveByPriority(p_ticketType VARCHAR(50))
BEGIN
  CALL AverageDaysToResolve(p_ticketType, 'priority');
END //

DROP PROCEDURE IF EXISTS GetAverageDaysToResolveByProject //
CREATE PROCEDURE GetAverageDaysToResolveByProject(p_ticketType VARCHAR(50))
BEGIN
  CALL AverageDaysToResolve(p_ticketType, 'project');
END //

DROP PROCEDURE IF EXISTS GetAverageDaysToResolveByClient //
CREATE PROCEDURE GetAverageDaysToResolveByClient(p_ticketType VARCHAR(50))
BEGIN
  CALL AverageDaysToResolve(p_ticketType, 'client');
END //

DROP PROCEDURE IF EXISTS GetAverageDaysToResolveByAssignee //
CREATE PROCEDURE GetAverageDaysToResolveByAssignee(p_ticketType VARCHAR(50))
BEGIN
  CALL AverageDaysToResolve(p_ticketType, 'assignee');
END //

-- Tickets of a type for the list reports (the week starts on Sunday):
-- 'created_week' identified this week; 'resolved_week' resolved this week; 'low_rating' rated
-- below 3; 'escalated_category' / 'escalated_priority' escalated this month; 'due_today' open with
-- the target today; 'within_sla' resolved by the target.
DROP PROCEDURE IF EXISTS TicketReport //
CREATE PROCEDURE TicketReport(p_ticketType VARCHAR(50), p_kind VARCHAR(20))
BEGIN
  DECLARE v_week DATE DEFAULT CURDATE() - INTERVAL (DAYOFWEEK(CURDATE()) - 1) DAY;
  DECLARE v_month DATE DEFAULT CURDATE() - INTERVAL (DAYOFMONTH(CURDATE()) - 1) DAY;
  SELECT t.ID, t.issue_summary, t.identified_by_name AS identified_by, t.actual_resolution_date,
         CAST(v_week AS DATETIME) AS week_start, t.client_name, t.assigned_name AS assigned_to,
         t.identified_on, t.assigned_date, t.target_resolution_date, t.status, t.priority, t.ticket_type,
         COALESCE(t.average_rating, 0) AS average_rating, CAST(CURDATE() AS DATETIME) AS today, t.category,
         t.escalation_date, t.escalation_level
    FROM v_ticket t
   WHERE t.ticket_type = p_ticketType
     AND CASE p_kind
         WHEN 'created_week' THEN t.identified_on >= v_week
         WHEN 'resolved_week' THEN t.actual_resolution_date >= v_week
         WHEN 'low_rating' THEN t.total_raters > 0 AND t.average_rating < 3
         WHEN 'due_today' THEN NOT t.is_closed AND DATE(t.target_date) = CURDATE()
         WHEN 'within_sla' THEN t.actual_resolution_date <= t.target_date
         ELSE t.escalation_level > 0 AND t.escalation_date >= v_month END
   ORDER BY CASE p_kind WHEN 'escalated_category' THEN t.category WHEN 'low_rating' THEN t.average_rating
                        ELSE t.priority END, t.ID;
END //

DROP PROCEDURE IF EXISTS GetTicketsCreatedThisWeek //
CREATE PROCEDURE GetTicketsCreatedThisWeek(p_ticketType VARCHAR(50))
BEGIN
  CALL TicketReport(p_ticketType, 'created_week');
END //

DROP PROCEDURE IF EXISTS GetTicketsResolvedThisWeek //
CREATE PROCEDURE GetTicketsResolvedThisWeek(p_ticketType VARCHAR(50))
BEGIN
  CALL TicketReport(p_ticketType, 'resolved_week');
END //

DROP PROCEDURE IF EXISTS GetLowerTicketRatings //
CREATE PROCEDURE GetLowerTicketRatings(p_ticketType VARCHAR(50))
BEGIN
  CALL TicketReport(p_ticketType, 'low_rating');
END //

DROP PROCEDURE IF EXISTS GetTicketsEscalatedByCategory //
CREATE PROCEDURE GetTicketsEscalatedByCategory(p_ticketType VARCHAR(50))
BEGIN
  CALL TicketReport(p_ticketType, 'escalated_category');
END //

DROP PROCEDURE IF EXISTS GetTicketsEscalatedByPriority //
CREATE PROCEDURE GetTicketsEscalatedByPriority(p_ticketType VARCHAR(50))
BEGIN
  CALL TicketReport(p_ticketType, 'escalated_priority');
END //

DROP PROCEDURE IF EXISTS GetTicketsDueToday //
CREATE PROCEDURE GetTicketsDueToday(p_ticketType VARCHAR(50))
BEGIN
  CALL TicketReport(p_ticketType, 'due_today');
END //

DROP PROCEDURE IF EXISTS GetTicketsResolvedWithinSLA //
CREATE PROCEDURE GetTicketsResolvedWithinSLA(p_ticketType VARCHAR(50))
BEGIN
  CALL TicketReport(p_ticketType, 'within_sla');
END //

-- Tickets identified between the two dates (whole days) that have a target date, with the target
-- and the actual resolution, ordered by category, assignee or priority.
DROP PROCEDURE IF EXISTS SLACompliance //
CREATE PROCEDURE SLACompliance(p_d1 DATETIME, p_d2 DATETIME, p_by VARCHAR(10))
BEGIN
  SELECT t.ID, t.issue_summary, t.assigned_name AS user_name, t.target_date AS target_resolution_date,
         t.actual_resolution_date, t.status, t.priority, t.ticket_type, t.category
    FROM v_ticket t
   WHERE t.target_date IS NOT NULL AND DATE(t.identified_on) BETWEEN DATE(p_d1) AND DATE(p_d2)
   ORDER BY CASE p_by WHEN 'category' THEN t.category WHEN 'assignee' THEN t.assigned_name ELSE t.priority END, t.ID;
END //

DROP PROCEDURE IF EXISTS GetSLAComplianceByCategory //
CREATE PROCEDURE GetSLAComplianceByCategory(p_d1 DATETIME, p_d2 DATETIME)
BEGIN
  CALL SLACompliance(p_d1, p_d2, 'category');
END //

DROP PROCEDURE IF EXISTS GetSLAComplianceByAssignee //
CREATE PROCEDURE GetSLAComplianceByAssignee(p_d1 DATETIME, p_d2 DATETIME)
BEGIN
  CALL SLACompliance(p_d1, p_d2, 'assignee');
END //

DROP PROCEDURE IF EXISTS GetSLAComplianceByPriority //
CREATE PROCEDURE GetSLAComplianceByPriority(p_d1 DATETIME, p_d2 DATETIME)
BEGIN
  CALL SLACompliance(p_d1, p_d2, 'priority');
END //

-- Survey answers given between the two dates (whole days): per survey, question and answer the
-- number of answers, the answers to that question and the share in percent.
DROP PROCEDURE IF EXISTS GetSurveyReport //
CREATE PROCEDURE GetSurveyReport(p_start_date DATETIME, p_end_date DATETIME)
BEGIN
  SELECT f.survey_id, s.survey_name,
         (SELECT ot.code_desc FROM lt_survey_question_options qo
            JOIN lt_survey_options o ON o.ID = qo.surveyOptionsId
            JOIN lt_survey_option_types ot ON ot.ID = o.option_type_id
           WHERE qo.surveyQuestionId = a.question_id ORDER BY qo.ID LIMIT 1) AS option_type,
         q.question_text, COALESCE(a.answer, '') AS answer,
         COUNT(*) AS number_ans, tot.total AS total_count,
         100 * COUNT(*) / tot.total AS percentage
    FROM t_user_feedback f
    JOIN t_user_feedback_answers a ON a.feedback_id = f.ID
    JOIN lt_survey s ON s.ID = f.survey_id
    JOIN lt_survey_questions q ON q.ID = a.question_id
    JOIN (SELECT f2.survey_id, a2.question_id, COUNT(*) AS total
            FROM t_user_feedback f2 JOIN t_user_feedback_answers a2 ON a2.feedback_id = f2.ID
           WHERE DATE(f2.feedback_date) BETWEEN DATE(p_start_date) AND DATE(p_end_date)
           GROUP BY f2.survey_id, a2.question_id) tot
      ON tot.survey_id = f.survey_id AND tot.question_id = a.question_id
   WHERE DATE(f.feedback_date) BETWEEN DATE(p_start_date) AND DATE(p_end_date)
   GROUP BY f.survey_id, a.question_id, COALESCE(a.answer, '')
   ORDER BY f.survey_id, a.question_id, answer;
END //

-- The average rating of the rated tickets of a type per assignee or requestor.
DROP PROCEDURE IF EXISTS AverageRatings //
CREATE PROCEDURE AverageRatings(p_ticketType VARCHAR(50), p_byAssignee BOOLEAN)
BEGIN
  SELECT CAST(AVG(t.average_rating) AS DECIMAL(10,2)) AS avg_rating,
         COALESCE(IF(p_byAssignee, t.assigned_name, t.identified_by_name), 'None') AS user_name,
         CAST(NULL AS CHAR) AS category
    FROM v_ticket t
   WHERE t.ticket_type = p_ticketType AND t.total_raters > 0
   GROUP BY user_name
   ORDER BY user_name;
END //

DROP PROCEDURE IF EXISTS GetAverageRatingsByAssignee //
CREATE PROCEDURE GetAverageRatingsByAssignee(p_ticketType VARCHAR(50))
BEGIN
  CALL AverageRatings(p_ticketType, 1);
END //

DROP PROCEDURE IF EXISTS GetAverageRatingsByRequestor //
CREATE PROCEDURE GetAverageRatingsByRequestor(p_ticketType VARCHAR(50))
BEGIN
  CALL AverageRatings(p_ticketType, 0);
END //

-- The average rating of the rated knowledge-base articles per category.
DROP PROCEDURE IF EXISTS GetAverageKBRatingsByCategory //
CREATE PROCEDURE GetAverageKBRatingsByCategory()
BEGIN
  SELECT CAST(AVG(k.average_rating) AS DECIMAL(10,2)) AS avg_rating, CAST(NULL AS CHAR) AS user_name,
         c.code_desc AS category
    FROM t_knowledgebase k JOIN lt_category c ON c.ID = k.category_id
   WHERE k.total_raters > 0
   GROUP BY c.ID, c.code_desc
   ORDER BY c.code_desc;
END //

-- The average hours from identified to first response of the tickets of a type, per assignee or
-- requestor.
DROP PROCEDURE IF EXISTS AverageResponseTime //
CREATE PROCEDURE AverageResponseTime(p_ticketType VARCHAR(50), p_byAssignee BOOLEAN)
BEGIN
  SELECT CAST(AVG(TIMESTAMPDIFF(MINUTE, t.identified_on, t.first_response_date)) / 60 AS DECIMAL(10,2)) AS avg_first_response,
         COALESCE(IF(p_byAssignee, t.assigned_name, t.identified_by_name), 'None') AS user_name
    FROM v_ticket t
   WHERE t.ticket_type = p_ticketType AND t.first_response_date IS NOT NULL
   GROUP BY user_name
   ORDER BY user_name;
END //

DROP PROCEDURE IF EXISTS GetAverageResponseTimeByAssignee //
CREATE PROCEDURE GetAverageResponseTimeByAssignee(p_ticketType VARCHAR(50))
BEGIN
  CALL AverageResponseTime(p_ticketType, 1);
END //

DROP PROCEDURE IF EXISTS GetAverageResponseTimeByRequestor //
CREATE PROCEDURE GetAverageResponseTimeByRequestor(p_ticketType VARCHAR(50))
BEGIN
  CALL AverageResponseTime(p_ticketType, 0);
END //

DELIMITER ;
