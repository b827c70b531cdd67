-- MinoZo helpdesk schema for MariaDB 10.11: a table for every entity as MinoZoDB (002_HelpdeskDomain) maps it,
-- the SimpleMembership tables and the FULLTEXT index of the ticket search. Procedures.sql and Seed.sql follow.
-- Safe to load again: tables are created when missing.
SET NAMES utf8mb4;
SET FOREIGN_KEY_CHECKS = 0;

CREATE TABLE IF NOT EXISTS `lt_archive_pref` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `archiveType` LONGTEXT NULL,
  `isArchive` TINYINT(1) NOT NULL DEFAULT 0,
  `archiveDays` INT NOT NULL,
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `t_assign_details` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `parent_assign_id` INT NOT NULL,
  `technician_id` INT NOT NULL,
  `available` TINYINT(1) NOT NULL DEFAULT 0,
  `curr_cycle_id` CHAR(36) NOT NULL,
  `no_of_tickets` INT NOT NULL,
  PRIMARY KEY (`ID`),
  FOREIGN KEY (`parent_assign_id`) REFERENCES `t_auto_assign` (`ID`),
  FOREIGN KEY (`technician_id`) REFERENCES `t_user` (`userId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `lt_assignment_type` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `code_desc` LONGTEXT NOT NULL,
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `t_attachments` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `issue_id` INT NULL,
  `knowledge_base_id` INT NULL,
  `attachment` LONGBLOB NOT NULL,
  `attach_desc` VARCHAR(100) NULL,
  `attach_filename` VARCHAR(250) NULL,
  `attach_mimetype` VARCHAR(100) NULL,
  `last_update_date` DATETIME NULL,
  PRIMARY KEY (`ID`),
  FOREIGN KEY (`issue_id`) REFERENCES `t_issues` (`ID`),
  FOREIGN KEY (`knowledge_base_id`) REFERENCES `t_knowledgebase` (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `t_auto_assign` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `category_id` INT NOT NULL,
  `assignment_type_id` INT NOT NULL,
  `max_tickets` INT NOT NULL,
  `current_cycle_id` CHAR(36) NOT NULL,
  `is_enabled` TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (`ID`),
  FOREIGN KEY (`assignment_type_id`) REFERENCES `lt_assignment_type` (`ID`),
  FOREIGN KEY (`category_id`) REFERENCES `lt_category` (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `webpages_roles` (
  `roleid` INT NOT NULL AUTO_INCREMENT,
  `rolename` VARCHAR(100) NOT NULL,
  PRIMARY KEY (`roleid`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `t_user` (
  `userId` INT NOT NULL AUTO_INCREMENT,
  `userName` VARCHAR(100) NOT NULL,
  `email` LONGTEXT NULL,
  `firstName` LONGTEXT NULL,
  `lastName` LONGTEXT NULL,
  `phone` LONGTEXT NULL,
  `personnelNumber` LONGTEXT NULL,
  `emailSMSGateway` LONGTEXT NULL,
  `jobTitle` LONGTEXT NULL,
  `activeUser` TINYINT(1) NOT NULL DEFAULT 0,
  `available` TINYINT(1) NOT NULL DEFAULT 0,
  `isRequestApprover` TINYINT(1) NOT NULL DEFAULT 0,
  `clientId` INT NOT NULL,
  `projectId` INT NULL,
  `deptno` INT NULL,
  `personnelGroup` INT NULL,
  `userType` INT NULL,
  PRIMARY KEY (`userId`),
  FOREIGN KEY (`clientId`) REFERENCES `lt_client` (`ID`),
  FOREIGN KEY (`deptno`) REFERENCES `lt_dept` (`ID`),
  FOREIGN KEY (`projectId`) REFERENCES `lt_project` (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `webpages_UsersInRoles` (
  `userId` INT NOT NULL,
  `roleId` INT NOT NULL,
  PRIMARY KEY (`userId`, `roleId`),
  FOREIGN KEY (`userId`) REFERENCES `t_user` (`userId`),
  FOREIGN KEY (`roleId`) REFERENCES `webpages_roles` (`roleid`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `lt_category` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `code_desc` LONGTEXT NOT NULL,
  `parent_id` INT NULL,
  PRIMARY KEY (`ID`),
  FOREIGN KEY (`parent_id`) REFERENCES `lt_category` (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `lt_client` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `client_name` LONGTEXT NOT NULL,
  `client_location` LONGTEXT NULL,
  `client_contact_pers` LONGTEXT NULL,
  `email` LONGTEXT NULL,
  `phone_num` LONGTEXT NULL,
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `lt_client_settings` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `setting_id` INT NOT NULL,
  `setting_value` VARCHAR(100) NULL,
  `client_id` INT NOT NULL,
  PRIMARY KEY (`ID`),
  FOREIGN KEY (`client_id`) REFERENCES `lt_client` (`ID`),
  FOREIGN KEY (`setting_id`) REFERENCES `lt_settings` (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `t_custom_field_data` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `ref_table_id` INT NOT NULL,
  `column_id` INT NOT NULL,
  `table_name` VARCHAR(100) NULL,
  `data_value` LONGTEXT NULL,
  PRIMARY KEY (`ID`),
  FOREIGN KEY (`column_id`) REFERENCES `t_custom_fields` (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `t_custom_fields` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `table_name` VARCHAR(100) NULL,
  `column_name` VARCHAR(200) NULL,
  `column_display_name` VARCHAR(500) NULL,
  `data_type` VARCHAR(200) NULL,
  `scale_length` VARCHAR(10) NULL,
  `precision` INT NOT NULL,
  `column_editor_type` VARCHAR(200) NULL,
  `required` TINYINT(1) NOT NULL DEFAULT 0,
  `default_value` LONGTEXT NULL,
  `list_values` LONGTEXT NULL,
  `active` TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `t_customizations` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `theme` LONGTEXT NULL,
  `analytics_code` LONGTEXT NULL,
  `support_url` VARCHAR(500) NULL,
  `password_expiry_days` INT NOT NULL,
  `max_search_results` INT NOT NULL,
  `support_email_id` VARCHAR(500) NOT NULL,
  `support_team_name` VARCHAR(500) NULL,
  `forum_name` VARCHAR(500) NULL,
  `copyright_info` VARCHAR(1000) NULL,
  `add_register_link` TINYINT(1) NOT NULL DEFAULT 0,
  `default_client_id` INT NOT NULL,
  `email_admin_on_error` TINYINT(1) NOT NULL DEFAULT 0,
  `display_custom_fields_to_client` TINYINT(1) NOT NULL DEFAULT 0,
  `default_ticket_rating_field` LONGTEXT NULL,
  `display_all_tickets_to_tech` TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (`ID`),
  FOREIGN KEY (`default_client_id`) REFERENCES `lt_client` (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `lt_dashbrd_rpts` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `report_name` VARCHAR(50) NOT NULL,
  `report_desc` VARCHAR(250) NULL,
  `report_type_id` INT NOT NULL,
  `tabular_report` TINYINT(1) NOT NULL DEFAULT 0,
  `default_report` TINYINT(1) NOT NULL DEFAULT 0,
  `role_name` VARCHAR(100) NULL,
  `ticket_type` VARCHAR(20) NULL,
  `method_name` VARCHAR(200) NULL,
  PRIMARY KEY (`ID`),
  FOREIGN KEY (`report_type_id`) REFERENCES `lt_report_type` (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `lt_dept` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `dept_name` LONGTEXT NOT NULL,
  `location` LONGTEXT NULL,
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `t_escalation` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `escalation_name` LONGTEXT NOT NULL,
  `enabled` TINYINT(1) NOT NULL DEFAULT 0,
  `client_id` INT NOT NULL,
  `project_id` INT NULL,
  `priority_id` INT NOT NULL,
  `status` INT NULL,
  `escalate_to_ID` INT NOT NULL,
  `is_escalate_before` TINYINT(1) NOT NULL DEFAULT 0,
  `escalation_hrs` INT NOT NULL,
  `esc_duration_date` INT NOT NULL,
  `notif_id` INT NOT NULL,
  `esc_level` INT NOT NULL,
  PRIMARY KEY (`ID`),
  FOREIGN KEY (`client_id`) REFERENCES `lt_client` (`ID`),
  FOREIGN KEY (`escalate_to_ID`) REFERENCES `t_user` (`userId`),
  FOREIGN KEY (`notif_id`) REFERENCES `t_notification` (`ID`),
  FOREIGN KEY (`priority_id`) REFERENCES `lt_priority` (`ID`),
  FOREIGN KEY (`project_id`) REFERENCES `lt_project` (`ID`),
  FOREIGN KEY (`status`) REFERENCES `lt_status` (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `t_faq_category` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `category_desc` LONGTEXT NULL,
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `t_faq_category_question` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `category_id` INT NOT NULL,
  `question` LONGTEXT NOT NULL,
  `answer` LONGTEXT NOT NULL,
  PRIMARY KEY (`ID`),
  FOREIGN KEY (`category_id`) REFERENCES `t_faq_category` (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `lt_forum_category` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `forum_name` VARCHAR(100) NOT NULL,
  `forum_desc` VARCHAR(1000) NOT NULL,
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `t_forum_message` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `thread_id` INT NOT NULL,
  `authorid` INT NOT NULL,
  `message_body` LONGTEXT NOT NULL,
  `created_on` DATETIME NOT NULL,
  `is_answer` TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (`ID`),
  FOREIGN KEY (`authorid`) REFERENCES `t_user` (`userId`),
  FOREIGN KEY (`thread_id`) REFERENCES `t_forum_thread` (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `t_forum_thread` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `category_id` INT NOT NULL,
  `authorid` INT NOT NULL,
  `title` VARCHAR(200) NOT NULL,
  `body` LONGTEXT NOT NULL,
  `created_on` DATETIME NOT NULL,
  `tags` VARCHAR(200) NULL,
  `num_views` INT NOT NULL,
  `is_email_response` TINYINT(1) NOT NULL DEFAULT 0,
  `is_answered` TINYINT(1) NOT NULL DEFAULT 0,
  `is_duplicate` TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (`ID`),
  FOREIGN KEY (`authorid`) REFERENCES `t_user` (`userId`),
  FOREIGN KEY (`category_id`) REFERENCES `lt_forum_category` (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `lt_help` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `help_code` VARCHAR(200) NOT NULL,
  `help_text` LONGTEXT NOT NULL,
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `lt_holiday` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `date` DATETIME NOT NULL,
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `lt_impact` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `code_desc` LONGTEXT NOT NULL,
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `t_issues` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `issue_summary` LONGTEXT NOT NULL,
  `issue_desc` LONGTEXT NULL,
  `identified_by` INT NOT NULL,
  `identified_on` DATETIME NULL,
  `target_resolution_date` DATETIME NULL,
  `assigned_to` INT NULL,
  `assigned_date` DATETIME NULL,
  `category_id` INT NOT NULL,
  `sub_category_id` INT NULL,
  `client_id` INT NOT NULL,
  `project_id` INT NULL,
  `status_id` INT NOT NULL,
  `priority_id` INT NOT NULL,
  `urgency_id` INT NOT NULL,
  `impact_id` INT NOT NULL,
  `ticket_type` INT NOT NULL,
  `service_type_id` INT NOT NULL,
  `resolution_code_id` INT NULL,
  `request_cost` DECIMAL(18,2) NULL,
  `approved_by` INT NULL,
  `approved_date` DATETIME NULL,
  `created_on` DATETIME NOT NULL,
  `created_by` INT NOT NULL,
  `modified_by` INT NULL,
  `modified_on` DATETIME NULL,
  `first_response_date` DATETIME NULL,
  `actual_resolution_date` DATETIME NULL,
  `resolution_summary` LONGTEXT NULL,
  `history_info` LONGTEXT NULL,
  `cc_email_list` LONGTEXT NULL,
  `rating` INT NULL,
  `total_raters` INT NULL,
  `average_rating` DECIMAL(18,2) NULL,
  `escalation_level` INT NULL,
  PRIMARY KEY (`ID`),
  FULLTEXT KEY `ft_issues_text` (`issue_summary`, `issue_desc`),
  FOREIGN KEY (`approved_by`) REFERENCES `t_user` (`userId`),
  FOREIGN KEY (`assigned_to`) REFERENCES `t_user` (`userId`),
  FOREIGN KEY (`category_id`) REFERENCES `lt_category` (`ID`),
  FOREIGN KEY (`client_id`) REFERENCES `lt_client` (`ID`),
  FOREIGN KEY (`created_by`) REFERENCES `t_user` (`userId`),
  FOREIGN KEY (`identified_by`) REFERENCES `t_user` (`userId`),
  FOREIGN KEY (`impact_id`) REFERENCES `lt_impact` (`ID`),
  FOREIGN KEY (`modified_by`) REFERENCES `t_user` (`userId`),
  FOREIGN KEY (`priority_id`) REFERENCES `lt_priority` (`ID`),
  FOREIGN KEY (`project_id`) REFERENCES `lt_project` (`ID`),
  FOREIGN KEY (`resolution_code_id`) REFERENCES `lt_resolution_code` (`ID`),
  FOREIGN KEY (`service_type_id`) REFERENCES `lt_service_type` (`ID`),
  FOREIGN KEY (`status_id`) REFERENCES `lt_status` (`ID`),
  FOREIGN KEY (`sub_category_id`) REFERENCES `lt_category` (`ID`),
  FOREIGN KEY (`ticket_type`) REFERENCES `lt_ticket_type` (`ID`),
  FOREIGN KEY (`urgency_id`) REFERENCES `lt_urgency` (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `t_issue_progress` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `comments` LONGTEXT NOT NULL,
  `issue_id` INT NOT NULL,
  `comment_by_userid` INT NULL,
  `comment_by_username` LONGTEXT NULL,
  `commented_on` DATETIME NOT NULL,
  PRIMARY KEY (`ID`),
  FOREIGN KEY (`comment_by_userid`) REFERENCES `t_user` (`userId`),
  FOREIGN KEY (`issue_id`) REFERENCES `t_issues` (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `lt_status` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `code_desc` LONGTEXT NOT NULL,
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `t_knowledgebase` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `title` LONGTEXT NOT NULL,
  `details` LONGTEXT NOT NULL,
  `category_id` INT NOT NULL,
  `subCategory_id` INT NOT NULL,
  `admin_kb` TINYINT(1) NOT NULL DEFAULT 0,
  `end_user_kb` TINYINT(1) NOT NULL DEFAULT 0,
  `keywords` LONGTEXT NULL,
  `approved` TINYINT(1) NULL,
  `created_on` DATETIME NOT NULL,
  `created_by_ID` INT NOT NULL,
  `modified_on` DATETIME NULL,
  `modified_by_ID` INT NULL,
  `number_of_views` INT NOT NULL,
  `rating` INT NULL,
  `total_raters` INT NULL,
  `average_rating` DECIMAL(18,2) NULL,
  PRIMARY KEY (`ID`),
  FOREIGN KEY (`category_id`) REFERENCES `lt_category` (`ID`),
  FOREIGN KEY (`created_by_ID`) REFERENCES `t_user` (`userId`),
  FOREIGN KEY (`modified_by_ID`) REFERENCES `t_user` (`userId`),
  FOREIGN KEY (`subCategory_id`) REFERENCES `lt_category` (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `t_knowledgebase_rating` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `kb_id` INT NOT NULL,
  `rating` INT NOT NULL,
  `total_raters` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `lt_logo` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `logo_file` LONGBLOB NOT NULL,
  `file_desc` VARCHAR(100) NULL,
  `file_name` VARCHAR(250) NULL,
  `mimetype` VARCHAR(100) NULL,
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `lt_lookup_grp` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `grp_name` LONGTEXT NOT NULL,
  `grp_desc` LONGTEXT NULL,
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `lt_lookup_list` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `lookup_desc` LONGTEXT NOT NULL,
  `area_name` LONGTEXT NULL,
  `controller_name` LONGTEXT NOT NULL,
  `action_name` LONGTEXT NOT NULL,
  `icon_name` LONGTEXT NULL,
  `icon_file` LONGBLOB NULL,
  `mimetype` LONGTEXT NULL,
  `grp_id` INT NOT NULL,
  PRIMARY KEY (`ID`),
  FOREIGN KEY (`grp_id`) REFERENCES `lt_lookup_grp` (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `t_media` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `media_file` LONGBLOB NOT NULL,
  `file_desc` VARCHAR(100) NULL,
  `file_name` VARCHAR(250) NULL,
  `mimetype` VARCHAR(100) NULL,
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `t_notification` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `name` VARCHAR(50) NOT NULL,
  `summary` LONGTEXT NOT NULL,
  `detail` LONGTEXT NOT NULL,
  `notif_type` LONGTEXT NULL,
  `publish_on_client_site` TINYINT(1) NOT NULL DEFAULT 0,
  `start_date` DATETIME NULL,
  `expiry_date` DATETIME NULL,
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `lt_personnel_grp` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `group_name` LONGTEXT NOT NULL,
  `group_email` LONGTEXT NULL,
  `cost_per_day` DECIMAL(18,2) NULL,
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `lt_priority` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `code_desc` LONGTEXT NOT NULL,
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `lt_project` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `project_name` LONGTEXT NOT NULL,
  `project_code` LONGTEXT NOT NULL,
  `project_desc` LONGTEXT NULL,
  `client_id` INT NOT NULL,
  `start_date` DATETIME NULL,
  `end_date` DATETIME NULL,
  PRIMARY KEY (`ID`),
  FOREIGN KEY (`client_id`) REFERENCES `lt_client` (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `t_related_issues` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `parent_issue_id` INT NOT NULL,
  `related_issue_id` INT NOT NULL,
  PRIMARY KEY (`ID`),
  FOREIGN KEY (`parent_issue_id`) REFERENCES `t_issues` (`ID`),
  FOREIGN KEY (`related_issue_id`) REFERENCES `t_issues` (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `t_report_groups` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `grp_name` VARCHAR(50) NOT NULL,
  `grp_desc` LONGTEXT NULL,
  `order_by` INT NOT NULL,
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `t_report_list` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `group_id` INT NOT NULL,
  `report_name` LONGTEXT NOT NULL,
  `report_name_desc` LONGTEXT NOT NULL,
  `report_url_name` LONGTEXT NULL,
  `report_source` LONGTEXT NOT NULL,
  `report_link_name` LONGTEXT NULL,
  `userId` INT NULL,
  `report_type` INT NULL,
  `active_yn` TINYINT(1) NULL,
  `custom_report` TINYINT(1) NULL,
  `is_public` TINYINT(1) NOT NULL DEFAULT 0,
  `param_name` LONGTEXT NULL,
  PRIMARY KEY (`ID`),
  FOREIGN KEY (`group_id`) REFERENCES `t_report_groups` (`ID`),
  FOREIGN KEY (`userId`) REFERENCES `t_user` (`userId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `lt_report_tab_cols` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `table_id` INT NOT NULL,
  `column_name` LONGTEXT NOT NULL,
  `actual_column_name` LONGTEXT NOT NULL,
  PRIMARY KEY (`ID`),
  FOREIGN KEY (`table_id`) REFERENCES `lt_report_tables` (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `lt_report_tables` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `table_name` LONGTEXT NOT NULL,
  `actual_table_name` LONGTEXT NOT NULL,
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `lt_report_type` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `code_desc` LONGTEXT NOT NULL,
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `lt_resolution_code` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `code_desc` LONGTEXT NOT NULL,
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `t_sla` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `sla_name` LONGTEXT NOT NULL,
  `Subcategory_id` INT NULL,
  `category_id` INT NULL,
  `urgency_id` INT NULL,
  `priority_id` INT NOT NULL,
  `client_id` INT NOT NULL,
  `project_id` INT NULL,
  `sla_period_type` INT NOT NULL,
  `sla_period` INT NOT NULL,
  PRIMARY KEY (`ID`),
  FOREIGN KEY (`category_id`) REFERENCES `lt_category` (`ID`),
  FOREIGN KEY (`client_id`) REFERENCES `lt_client` (`ID`),
  FOREIGN KEY (`priority_id`) REFERENCES `lt_priority` (`ID`),
  FOREIGN KEY (`project_id`) REFERENCES `lt_project` (`ID`),
  FOREIGN KEY (`Subcategory_id`) REFERENCES `lt_category` (`ID`),
  FOREIGN KEY (`urgency_id`) REFERENCES `lt_urgency` (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `lt_service_type` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `code_desc` LONGTEXT NOT NULL,
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `lt_settings` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `code_name` VARCHAR(100) NOT NULL,
  `code_desc` LONGTEXT NOT NULL,
  `display_order` INT NOT NULL,
  `setting_type` LONGTEXT NOT NULL,
  `lookup_table_name` LONGTEXT NULL,
  `default_value` LONGTEXT NULL,
  `Client_ID` INT NULL,
  PRIMARY KEY (`ID`),
  FOREIGN KEY (`Client_ID`) REFERENCES `lt_client` (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `lt_survey` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `survey_name` VARCHAR(100) NOT NULL,
  `survey_text` LONGTEXT NOT NULL,
  `enabled` TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `lt_survey_option_types` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `code_desc` LONGTEXT NULL,
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `lt_survey_options` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `option_text` LONGTEXT NULL,
  `option_type_id` INT NOT NULL,
  PRIMARY KEY (`ID`),
  FOREIGN KEY (`option_type_id`) REFERENCES `lt_survey_option_types` (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `lt_survey_question_options` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `surveyQuestionId` INT NOT NULL,
  `surveyOptionsId` INT NOT NULL,
  PRIMARY KEY (`ID`),
  FOREIGN KEY (`surveyOptionsId`) REFERENCES `lt_survey_options` (`ID`),
  FOREIGN KEY (`surveyQuestionId`) REFERENCES `lt_survey_questions` (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `lt_survey_questions` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `question_text` VARCHAR(500) NOT NULL,
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `lt_survey_surveyQuestions` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `surveyId` INT NOT NULL,
  `surveyQuestionId` INT NOT NULL,
  PRIMARY KEY (`ID`),
  FOREIGN KEY (`surveyId`) REFERENCES `lt_survey` (`ID`),
  FOREIGN KEY (`surveyQuestionId`) REFERENCES `lt_survey_questions` (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `t_templates` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `template_name` LONGTEXT NULL,
  `template_summary` LONGTEXT NULL,
  `template_desc` LONGTEXT NULL,
  `status_id` INT NOT NULL,
  `priority_id` INT NOT NULL,
  `urgency_id` INT NOT NULL,
  `impact_id` INT NOT NULL,
  `category_id` INT NOT NULL,
  `sub_category_id` INT NOT NULL,
  `service_type_id` INT NOT NULL,
  `assigned_to` INT NULL,
  `ticket_type` INT NOT NULL,
  PRIMARY KEY (`ID`),
  FOREIGN KEY (`ticket_type`) REFERENCES `lt_ticket_type` (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `t_theme_element` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `element_name` LONGTEXT NULL,
  `attribute_name` LONGTEXT NULL,
  `display_title` LONGTEXT NULL,
  `attribute_value` LONGTEXT NULL,
  `attribute_default_value` LONGTEXT NULL,
  `attribute_addl_tags` LONGTEXT NULL,
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `lt_ticket_type` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `code_desc` LONGTEXT NOT NULL,
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `lt_urgency` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `code_desc` LONGTEXT NOT NULL,
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `t_user_dashboard_reports` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `userid` INT NOT NULL,
  `report_id` INT NOT NULL,
  `report_type_id` INT NOT NULL,
  `displayed` TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (`ID`),
  FOREIGN KEY (`report_id`) REFERENCES `lt_dashbrd_rpts` (`ID`),
  FOREIGN KEY (`report_type_id`) REFERENCES `lt_report_type` (`ID`),
  FOREIGN KEY (`userid`) REFERENCES `t_user` (`userId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `t_user_feedback` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `client_id` INT NOT NULL,
  `feedback_date` DATETIME NOT NULL,
  `submitted_by_user_id` INT NOT NULL,
  `survey_id` INT NOT NULL,
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `t_user_feedback_answers` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `feedback_id` INT NOT NULL,
  `question_id` INT NOT NULL,
  `answer` LONGTEXT NULL,
  PRIMARY KEY (`ID`),
  FOREIGN KEY (`feedback_id`) REFERENCES `t_user_feedback` (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `lt_weekend` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `weekendDay` INT NOT NULL,
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `lt_working_hours` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `startTime` TIME NOT NULL,
  `endTime` TIME NOT NULL,
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- SimpleMembership (stubs/WebMatrix.WebData): accounts of t_user rows; webpages_roles and webpages_UsersInRoles are above.
CREATE TABLE IF NOT EXISTS `webpages_Membership` (
  `UserId` INT NOT NULL,
  `CreateDate` DATETIME NULL,
  `ConfirmationToken` VARCHAR(128) NULL,
  `IsConfirmed` TINYINT(1) NOT NULL DEFAULT 0,
  `LastPasswordFailureDate` DATETIME NULL,
  `PasswordFailuresSinceLastSuccess` INT NOT NULL DEFAULT 0,
  `Password` VARCHAR(128) NOT NULL,
  `PasswordChangedDate` DATETIME NULL,
  `PasswordSalt` VARCHAR(128) NOT NULL,
  `PasswordVerificationToken` VARCHAR(128) NULL,
  `PasswordVerificationTokenExpirationDate` DATETIME NULL,
  PRIMARY KEY (`UserId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `webpages_OAuthMembership` (
  `Provider` VARCHAR(30) NOT NULL,
  `ProviderUserId` VARCHAR(100) NOT NULL,
  `UserId` INT NOT NULL,
  PRIMARY KEY (`Provider`, `ProviderUserId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

SET FOREIGN_KEY_CHECKS = 1;

