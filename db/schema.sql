-- Schema of the classroom database (MariaDB), with the seed that login needs.
-- ORM rules: every table has an INT AUTO_INCREMENT key `Id`; a property holding another entity
-- is an INT column with that row's Id; columns are nullable; no foreign keys.

CREATE TABLE `biz_classwork` (
  `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `Class` INT,
  `Name` VARCHAR(255),
  `CreateTime` DATETIME,
  `EndTime` DATETIME,
  `CreateUser` VARCHAR(255),
  `Type` VARCHAR(255),
  `QuestionType` VARCHAR(255),
  `MultipleChoice` TINYINT(1),
  `ChooseTrue` TEXT,
  `JudgmentTrue` TINYINT(1),
  `ImagePath` TEXT,
  `Mp3Path` TEXT
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE `biz_logincount` (
  `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `School` VARCHAR(255),
  `Code` VARCHAR(255),
  `CreateTime` DATETIME,
  `Type` VARCHAR(255),
  `Class` VARCHAR(255)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE `biz_questionsend` (
  `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `Name` TEXT,
  `Type` VARCHAR(255),
  `Image` TEXT,
  `MultipleChoice` TINYINT(1),
  `ChooseTrue` TEXT,
  `AnswerCount` INT,
  `JudgmentTrue` TINYINT(1),
  `Point` DECIMAL(10,2),
  `Sort` INT,
  `Classwork` INT,
  `Studendwork` INT
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE `biz_studendwork` (
  `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `Class` INT,
  `Name` VARCHAR(255),
  `CreateTime` DATETIME,
  `EndTime` DATETIME,
  `CreateUser` VARCHAR(255),
  `Type` VARCHAR(255),
  `QuestionType` VARCHAR(255),
  `MultipleChoice` TINYINT(1),
  `ChooseTrue` TEXT,
  `JudgmentTrue` TINYINT(1),
  `ImagePath` TEXT,
  `Mp3Path` TEXT
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE `db_chapter` (
  `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `SchoolId` VARCHAR(255),
  `GradeId` VARCHAR(255),
  `SubjectId` VARCHAR(255),
  `ChapterId` VARCHAR(255),
  `ChapterName` VARCHAR(255)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE `db_class` (
  `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `Grade` INT,
  `Name` VARCHAR(255),
  `StuCount` INT,
  `RoomNum` VARCHAR(255),
  `RedFlag` TINYINT(1),
  `OriginalId` VARCHAR(255),
  `Sort` INT
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE `db_classgroup` (
  `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `Class` INT,
  `Name` VARCHAR(255)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE `db_classmac` (
  `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `Class` INT,
  `PCMac` VARCHAR(255)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE `db_coursepoint` (
  `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `CourseId` VARCHAR(255),
  `ChapterId` VARCHAR(255),
  `PointId` VARCHAR(255),
  `PointName` VARCHAR(255)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE `db_device` (
  `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `Ip` VARCHAR(255),
  `Mac` VARCHAR(255),
  `RegTime` DATETIME,
  `LockStatus` TINYINT(1),
  `ShutdownStatus` TINYINT(1)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE `db_grade` (
  `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `Name` VARCHAR(255),
  `ClassCount` INT,
  `School` INT,
  `OriginalId` VARCHAR(255),
  `Sort` INT
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE `db_groupstudend` (
  `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `ClassGroup` INT,
  `Studend` INT
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE `db_question` (
  `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `Name` TEXT,
  `Type` VARCHAR(255),
  `Image` TEXT,
  `MultipleChoice` TINYINT(1),
  `ChooseTrue` TEXT,
  `AnswerCount` INT,
  `JudgmentTrue` TINYINT(1),
  `Point` DECIMAL(10,2),
  `Sort` INT,
  `QuestionBank` INT
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE `db_questionbank` (
  `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `Name` VARCHAR(255),
  `IsShare` TINYINT(1),
  `CreateUser` VARCHAR(255),
  `CreateTime` DATETIME,
  `Type` VARCHAR(255),
  `SubJectId` VARCHAR(255),
  `ChapterId` VARCHAR(255),
  `PointId` VARCHAR(255),
  `SchoolId` VARCHAR(255),
  `GradeId` VARCHAR(255),
  `Mp3Path` TEXT
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE `db_resource` (
  `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `Classwork` INT,
  `Studendwork` INT,
  `Questionsend` INT,
  `Studend` INT,
  `ResourcePath` TEXT,
  `CreateTime` DATETIME,
  `EditTime` DATETIME,
  `Answer` TEXT,
  `Judge` TINYINT(1),
  `GetPoint` DECIMAL(10,2),
  `Mp3Path` TEXT,
  `ReAnswer` TEXT,
  `ReJudge` TINYINT(1),
  `RePoint` DECIMAL(10,2)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE `db_school` (
  `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `Name` VARCHAR(255),
  `OriginalId` VARCHAR(255)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE `db_setting` (
  `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `Name` VARCHAR(255),
  `Result` TEXT,
  `Remark` TEXT
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE `db_studend` (
  `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `Name` VARCHAR(255),
  `Sex` VARCHAR(255),
  `IcCardNo` VARCHAR(255),
  `Class` INT,
  `Mac` VARCHAR(255),
  `OriginalId` VARCHAR(255)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE `db_subject` (
  `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `CourseId` VARCHAR(255),
  `CourseName` VARCHAR(255),
  `CourseShortName` VARCHAR(255),
  `School` INT,
  `SchoolOriginalId` VARCHAR(255)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE `db_userinfo` (
  `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `User` INT,
  `Name` VARCHAR(255),
  `Phone` VARCHAR(255),
  `Course` VARCHAR(255),
  `Awards` TEXT,
  `TeacherWrote` TEXT,
  `PhoteUrl` VARCHAR(255),
  `IsDisabled` TINYINT(1)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE `rbac_permission` (
  `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `Name` VARCHAR(255),
  `MenuName` VARCHAR(255),
  `ParentId` INT,
  `Url` VARCHAR(255),
  `Img` VARCHAR(255),
  `Type` VARCHAR(255),
  `Sort` INT
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE `rbac_role` (
  `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `Name` VARCHAR(255)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE `rbac_rolepermission` (
  `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `Role` INT,
  `Permission` INT
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE `rbac_user` (
  `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `Code` VARCHAR(255),
  `Pass` VARCHAR(255),
  `CreateTime` DATETIME,
  `LastLoginTime` DATETIME,
  `OriginalId` VARCHAR(255),
  `School` VARCHAR(255)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE `rbac_userpermission` (
  `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `User` INT,
  `Permission` INT
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE `rbac_userrole` (
  `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `User` INT,
  `Role` INT
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE `biz_classteacher` (
  `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `Class` INT,
  `User` INT,
  `EteachFlag` TINYINT(1)
) DEFAULT CHARSET=utf8mb4;

-- Seed: the admin user (password 123456, stored as the uppercase MD5 that UserDAL.Login compares)
INSERT INTO `rbac_user` (`Code`, `Pass`, `CreateTime`, `OriginalId`, `School`) VALUES ('admin', 'E10ADC3949BA59ABBE56E057F20F883E', NOW(), 'admin', '');
INSERT INTO `db_userinfo` (`User`, `Name`, `IsDisabled`) VALUES (1, '管理员', 0);
INSERT INTO `rbac_role` (`Name`) VALUES ('管理员');
INSERT INTO `rbac_userrole` (`User`, `Role`) VALUES (1, 1);
INSERT INTO `rbac_permission` (`Name`, `MenuName`, `ParentId`, `Url`, `Type`, `Sort`) VALUES
  ('USER', '用户管理', 0, 'user', 'MENU', 1),
  ('ROLE', '角色管理', 0, 'role', 'MENU', 2),
  ('SCHOOL', '学校管理', 0, 'school', 'MENU', 3),
  ('DEVICE', '设备管理', 0, 'device', 'MENU', 4),
  ('SETTING', '系统设置', 0, 'setting', 'MENU', 5);
INSERT INTO `rbac_rolepermission` (`Role`, `Permission`) SELECT 1, `Id` FROM `rbac_permission`;
INSERT INTO `db_setting` (`Name`, `Result`, `Remark`) VALUES
  ('City', '北京', '天气城市'),
  ('CityWeather', '', '城市天气'),
  ('Logo', '', '学校标志');
