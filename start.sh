#!/usr/bin/env bash
# Starts the portal on this machine: PostgreSQL (installed and started when missing), the sign-in
# stand-in (stubs/SignIn, 127.0.0.1:5100) and BraroLio.Portal.Server (127.0.0.1:5000), then prints
# the address to open. Ctrl-C stops the two programs it started.
#   ./start.sh --db   only makes sure PostgreSQL runs and the database exists (CI runs this before the tests)
# Settings (environment): PORTAL_URL, SIGNIN_URL, DB_NAME, DB_USER, DB_PASSWORD, DB_PORT.
set -eu
cd "$(dirname "$0")"

PORTAL_URL=${PORTAL_URL:-http://127.0.0.1:5000}
SIGNIN_URL=${SIGNIN_URL:-http://127.0.0.1:5100}
DB_NAME=${DB_NAME:-brarolio}
DB_USER=${DB_USER:-brarolio}
DB_PASSWORD=${DB_PASSWORD:-brarolio}
DB_PORT=${DB_PORT:-5432}

as_postgres() {
    if [ "$(id -u)" = 0 ]; then su postgres -c "$*"; else sudo -u postgres sh -c "$*"; fi
}
as_root() {
    if [ "$(id -u)" = 0 ]; then "$@"; else sudo "$@"; fi
}

ensure_db() {
    if ! command -v pg_lsclusters >/dev/null 2>&1; then
        echo "Installing PostgreSQL..."
        as_root apt-get update -qq
        DEBIAN_FRONTEND=noninteractive as_root apt-get install -y -qq postgresql >/dev/null
    fi
    if [ -z "$(pg_lsclusters -h)" ]; then
        as_root pg_createcluster --port "$DB_PORT" "$(ls /usr/lib/postgresql | sort -n | tail -1)" main
    fi
    read -r ver cluster port status _ <<<"$(pg_lsclusters -h | head -1)"
    if [ "$status" != online ]; then as_root pg_ctlcluster "$ver" "$cluster" start; fi
    DB_PORT=$port
    as_postgres "psql -p $port -tAc \"SELECT 1 FROM pg_roles WHERE rolname='$DB_USER'\"" | grep -q 1 ||
        as_postgres "psql -p $port -qc \"CREATE ROLE \\\"$DB_USER\\\" LOGIN CREATEDB PASSWORD '$DB_PASSWORD'\""
    as_postgres "psql -p $port -tAc \"SELECT 1 FROM pg_database WHERE datname='$DB_NAME'\"" | grep -q 1 ||
        as_postgres "psql -p $port -qc \"CREATE DATABASE \\\"$DB_NAME\\\" OWNER \\\"$DB_USER\\\"\""
    export ConnectionStrings__Core="Host=127.0.0.1;Port=$DB_PORT;Database=$DB_NAME;Username=$DB_USER;Password=$DB_PASSWORD"
    echo "PostgreSQL $ver/$cluster on 127.0.0.1:$DB_PORT, database $DB_NAME"
}

ensure_db
[ "${1:-}" = "--db" ] && exit 0

mkdir -p data
echo "Building the sign-in stand-in and the portal (log: data/build.log)..."
{ dotnet build stubs/SignIn/SignIn.csproj -nologo -v:q &&
  dotnet build BraroLio.Portal.Server/BraroLio.Portal.Server.csproj -nologo -v:q; } >data/build.log 2>&1 ||
    { cat data/build.log; exit 1; }

pids=()
trap 'kill "${pids[@]}" 2>/dev/null' EXIT INT TERM

dotnet run --no-build --project stubs/SignIn -- --urls "$SIGNIN_URL" \
    --SignIn:KeyFile="$PWD/data/signin-key.pem" >data/signin.log 2>&1 &
pids+=($!)
# Static web assets are served from the build output only in the Development environment.
ASPNETCORE_ENVIRONMENT=Development dotnet run --no-build --project BraroLio.Portal.Server -- \
    --urls "$PORTAL_URL" --Auth0:Authority="$SIGNIN_URL/" \
    --Storage:RootPath="$PWD/data/storage" --Messaging:Folder="$PWD/data/messages" \
    --AddressLookup:File="$PWD/data/addresses.csv" \
    --ServiceSettings:AddressLookup:AuAddress:UrlAutoComplete="$PORTAL_URL/stubs/address/autocomplete?term=" \
    --ServiceSettings:AddressLookup:AuAddress:UrlDetails="$PORTAL_URL/stubs/address/details?term=" >data/server.log 2>&1 &
pids+=($!)

for _ in $(seq 60); do
    if curl -fs -o /dev/null "$PORTAL_URL/" && curl -fs -o /dev/null "$SIGNIN_URL/.well-known/openid-configuration"; then
        echo "Portal running: open $PORTAL_URL   (sign-in stand-in: $SIGNIN_URL; logs in data/)"
        wait
        exit 0
    fi
    sleep 1
done
echo "The portal did not answer at $PORTAL_URL; see data/server.log and data/signin.log" >&2
exit 1
