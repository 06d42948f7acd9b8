#!/usr/bin/env bash
# Installs and starts MariaDB if needed, and creates the database user and, when missing (or when
# FRESH=1), the database $DB_NAME from db/schema.sql. Prints the connection string for config.xml.
set -euo pipefail
cd "$(dirname "$0")/.."
DB_NAME=${DB_NAME:-classroom}
DB_USER=${DB_USER:-classroom}
DB_PASS=${DB_PASS:-classroom}
if ! command -v mariadbd >/dev/null 2>&1; then
  apt-get update -qq >&2
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mariadb-server >&2
fi
if ! mysqladmin ping >/dev/null 2>&1; then
  /etc/init.d/mariadb start >&2
fi
mysql -e "CREATE USER IF NOT EXISTS '$DB_USER'@'localhost' IDENTIFIED BY '$DB_PASS'; GRANT ALL ON *.* TO '$DB_USER'@'localhost';"
if [ "${FRESH:-0}" = 1 ]; then mysql -e "DROP DATABASE IF EXISTS \`$DB_NAME\`"; fi
if ! mysql -e "USE \`$DB_NAME\`" 2>/dev/null; then
  mysql -e "CREATE DATABASE \`$DB_NAME\` CHARACTER SET utf8mb4"
  mysql "$DB_NAME" < db/schema.sql
fi
echo "Server=127.0.0.1;Port=3306;Database=$DB_NAME;Uid=$DB_USER;Pwd=$DB_PASS;CharSet=utf8mb4;SslMode=None;AllowPublicKeyRetrieval=true"
