#!/usr/bin/env bash
# Starts the web service stand-in on loopback with its sample data, then the app on the phone
# stand-in pointed at it, with a fresh data folder and a position near the sample agencies
# (PHONE_LOCATION= for none). Type commands at the prompt; quit ends both.
set -euo pipefail
cd "$(dirname "$0")/../.."
dotnet build stubs/RosterService -v q --nologo >/dev/null
dotnet build stubs/Phone -v q --nologo >/dev/null
port=${PORT:-5080}
dotnet stubs/RosterService/bin/Debug/net10.0/RosterService.dll stubs/RosterService/sample/data.json \
  --urls "http://127.0.0.1:$port" --Logging:LogLevel:Default=Warning &
service=$!
trap 'kill $service' EXIT
until (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; do sleep 0.2; done
INMATEROSTER_SERVICE_URL="http://127.0.0.1:$port" PHONE_DATA_DIR="$(mktemp -d)" \
  PHONE_LOCATION="${PHONE_LOCATION-30.40,-91.10}" dotnet stubs/Phone/bin/Debug/net10.0/Phone.dll
