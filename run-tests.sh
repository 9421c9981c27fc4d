#!/usr/bin/env bash
# Starts PostgreSQL and MariaDB on this machine (installing them from Debian's packages when
# missing), gives them the users that the tests' default connection strings use, then builds and
# runs the tests.
set -euo pipefail
cd "$(dirname "$0")"

if ! command -v pg_ctlcluster >/dev/null || ! command -v mariadbd >/dev/null; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq postgresql mariadb-server >/dev/null
fi
# A machine restored from a snapshot may keep a stopped server's socket lock, naming a process
# id that another program now holds; PostgreSQL would then refuse to start.
pg_isready -q -h localhost || rm -f /var/run/postgresql/.s.PGSQL.*.lock
service postgresql start
service mariadb start
for _ in $(seq 30); do pg_isready -q -h localhost && break; sleep 1; done

su postgres -c "psql -q -c \"ALTER USER postgres PASSWORD 'postgres'\""
mysql -u root -e "CREATE USER IF NOT EXISTS 'dataaccess'@'localhost' IDENTIFIED BY 'dataaccess';
                  GRANT ALL PRIVILEGES ON *.* TO 'dataaccess'@'localhost';"

dotnet test tests
