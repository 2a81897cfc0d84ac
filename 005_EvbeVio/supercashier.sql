-- Local database of EvbeVio (staticVariable.ConnStr in 002_SuperClass/src/CustomClass.cs:
-- Database='supercashier';Data Source='localhost';User Id='root';Password='';charset='gbk').
-- Create it on the shop's machine with:  mysql -u root < supercashier.sql
-- Each table holds exactly the columns the code reads or writes. Columns that
-- superClass.InsertTransctionBase fills are the public properties of the row class, name for name.
-- Strict sql_mode rejects '' in INT columns, so only values that are numbers in C# have INT columns.

CREATE DATABASE IF NOT EXISTS `supercashier` DEFAULT CHARACTER SET gbk;
USE `supercashier`;

-- superClass.cs POSTActivateSend: the insert leaves user_level out, the select looks for '0'.
CREATE TABLE IF NOT EXISTS `cashier_admin_users` (
  `id`           INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `user_level`   INT NOT NULL DEFAULT 0,
  `card`         VARCHAR(64),
  `password`     VARCHAR(255),
  `salt`         VARCHAR(255),
  `user_name`    VARCHAR(255),
  `name`         VARCHAR(255),
  `img`          VARCHAR(255),
  `mobile_phone` VARCHAR(32)
);

-- superClass.cs SaveError writes class cashier_net_error (CustomClass.cs) through InsertTransctionBase;
-- UploadError reads `select *` back onto the same properties, so INT -> int, DATETIME -> DateTime,
-- text -> string.
CREATE TABLE IF NOT EXISTS `cashier_net_error` (
  `datatime`   DATETIME,
  `process`    INT,
  `ip`         VARCHAR(255),
  `action`     VARCHAR(255),
  `content`    MEDIUMTEXT,
  `services`   INT,
  `dataname`   VARCHAR(255),
  `errorurl`   MEDIUMTEXT,
  `message`    TEXT,
  `status`     INT,
  `updatetime` INT,
  `rows`       INT,
  `formname`   VARCHAR(255),
  `erroetype`  INT
);

-- Service1.cs INSERTs (49 columns) and InsertTransctionBase<cashier_transaction_records> in the pay
-- pages; read by reportform, PrintPay and Service1. trade_type is 0 (sale) or 1 (refund).
CREATE TABLE IF NOT EXISTS `cashier_transaction_records` (
  `id`                 INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `order_sn`           VARCHAR(64),
  `pay_money`          DECIMAL(12,2),
  `pay_point`          DECIMAL(12,2),
  `pay_type`           VARCHAR(16),
  `pay_style`          VARCHAR(16),
  `pay_status`         VARCHAR(16),
  `company`            VARCHAR(64),
  `filale`             VARCHAR(64),
  `store`              VARCHAR(64),
  `cashier`            VARCHAR(64),
  `store_name`         VARCHAR(255),
  `store_country`      VARCHAR(255),
  `store_province`     VARCHAR(255),
  `store_city`         VARCHAR(255),
  `store_area`         VARCHAR(255),
  `store_address`      VARCHAR(255),
  `store_tel`          VARCHAR(64),
  `store_gps_x`        VARCHAR(64),
  `store_gps_y`        VARCHAR(64),
  `store_ip`           VARCHAR(64),
  `sales_user`         VARCHAR(255),
  `store_manager_user` VARCHAR(255),
  `sales_guide_user`   VARCHAR(255),
  `sales_name`         VARCHAR(255),
  `sales_url`          VARCHAR(255),
  `store_manager_name` VARCHAR(255),
  `sales_guide_name`   VARCHAR(255),
  `member_id`          VARCHAR(64),
  `member_name`        VARCHAR(255),
  `member_mobile`      VARCHAR(64),
  `member_url`         VARCHAR(255),
  `transaction_id`     VARCHAR(128),
  `device_info`        VARCHAR(64),
  `appid`              VARCHAR(255),
  `mch_id`             VARCHAR(64),
  `trade_type`         INT,
  `fee_type`           VARCHAR(16),
  `bank_type`          VARCHAR(64),
  `time_end`           INT,
  `coupon_total_money` VARCHAR(64),
  `coupon_count`       VARCHAR(64),
  `coupon_id`          VARCHAR(64),
  `coupon_fee_money`   VARCHAR(64),
  `customer_flag`      VARCHAR(16),
  `company_flag`       VARCHAR(16),
  `store_flag`         VARCHAR(16),
  `collect_flag`       VARCHAR(16),
  `ladbrand_flag`      VARCHAR(16),
  `file_flag`          VARCHAR(16)
);

-- Read, and o_pay/update_time updated: reportform, PrintPay, Service1.
CREATE TABLE IF NOT EXISTS `cashier_orders` (
  `id`             INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `order_sn`       VARCHAR(64),
  `count_id`       INT,
  `stock_time`     INT,
  `update_time`    INT,
  `combined_money` DECIMAL(12,2),
  `pay_mmb`        DECIMAL(12,2),
  `total`          INT,
  `type`           INT,
  `pay_user`       VARCHAR(64),
  `pay_user_name`  VARCHAR(255),
  `o_fmmb`         DECIMAL(12,2),
  `o_fx`           DECIMAL(12,2),
  `sales_user`     VARCHAR(255),
  `cashier`        VARCHAR(64),
  `o_pay`          INT
);

-- Read: PrintPay (main_id = cashier_orders.id), reportform, Service1.
CREATE TABLE IF NOT EXISTS `cashier_order_detail` (
  `main_id`       INT,
  `order_sn`      VARCHAR(64),
  `barcode`       VARCHAR(64),
  `goods_cn_name` VARCHAR(255),
  `price`         DECIMAL(12,2),
  `specs`         VARCHAR(255),
  `amount`        INT,
  `store_price`   DECIMAL(12,2),
  `total_price`   DECIMAL(12,2)
);

-- Read, and num updated: Service1 (stock back on refund), PrintPay.
CREATE TABLE IF NOT EXISTS `cashier_goods` (
  `barcode`        VARCHAR(64),
  `num`            INT,
  `parent_barcode` VARCHAR(64),
  `parent_num`     INT,
  `child_barcode`  VARCHAR(64),
  `child_num`      INT
);

-- Read: PrintPay (keywords = order number).
CREATE TABLE IF NOT EXISTS `cashier_category` (
  `cat_name`     VARCHAR(255),
  `category_img` VARCHAR(255),
  `keywords`     VARCHAR(255)
);

-- Read: member (card levels).
CREATE TABLE IF NOT EXISTS `cashier_cards` (
  `card_name` VARCHAR(64),
  `discount`  DECIMAL(6,2),
  `cash_back` DECIMAL(12,2),
  `card_img`  VARCHAR(255)
);

-- Written by Service1 (member top-up failures); datetime is DateTime.Now.ToString() text.
CREATE TABLE IF NOT EXISTS `cashier_recharge_log` (
  `type`       INT,
  `code`       VARCHAR(32),
  `datetime`   VARCHAR(32),
  `error_info` TEXT,
  `url`        VARCHAR(255),
  `content`    MEDIUMTEXT,
  `process`    INT,
  `service`    INT,
  `dataname`   VARCHAR(255)
);

-- Members: PublicEvevt.pInsertTransctionBase(cashier_users) in member and MemberList, SQL in member,
-- MemberList, FingerPrint, Service1, StorePoint, Vipcard, superpoint.
CREATE TABLE IF NOT EXISTS `cashier_users` (
  `id`                   INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `user_id`              INT,
  `user_name`            VARCHAR(255),
  `name`                 VARCHAR(255),
  `nickname`             VARCHAR(255),
  `password`             VARCHAR(255),
  `pay_password`         VARCHAR(255),
  `salt`                 VARCHAR(255),
  `card_type`            VARCHAR(16),
  `id_card`              VARCHAR(32),
  `mobile_phone`         VARCHAR(32),
  `email`                VARCHAR(255),
  `birthday`             VARCHAR(32),
  `sex`                  VARCHAR(16),
  `home_addr`            VARCHAR(255),
  `reg_ip`               VARCHAR(64),
  `reg_time`             INT,
  `add_time`             INT,
  `is_useable`           VARCHAR(16),
  `fingerprint_template` MEDIUMTEXT,
  `fingerprint_img`      MEDIUMTEXT,
  `working_place`        VARCHAR(255),
  `sources`              VARCHAR(255),
  `nation`               VARCHAR(64),
  `expiry_date`          VARCHAR(64),
  `vip_card`             VARCHAR(64),
  `issuing_authority`    VARCHAR(255),
  `professional`         VARCHAR(255),
  `is_real_checked`      INT,
  `avatar`               VARCHAR(255),
  `mobile_fingerprint`   MEDIUMTEXT,
  `money`                DECIMAL(12,2),
  `integral`             INT,
  `discount`             VARCHAR(16),
  `cash_back`            DECIMAL(12,2),
  `card_level`           VARCHAR(64),
  `old_vip_card`         VARCHAR(64),
  `store_credit`         INT
);
